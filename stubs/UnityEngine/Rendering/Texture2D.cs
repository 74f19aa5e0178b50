// Stand-in for UnityEngine.Texture2D: a 2D image of a given size (no pixels are kept).
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}
}
