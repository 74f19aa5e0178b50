// Stand-in for UnityEngine.Texture: an image's size in pixels (no pixels are kept).
namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public int width
		{
			get { return m_Width; }
		}

		public int height
		{
			get { return m_Height; }
		}
	}
}
