// Stand-in for UnityEngine.Sprite: a rectangle of a texture; a blank sprite has an empty rectangle.
namespace UnityEngine
{
	public class Sprite : Object
	{
		private Texture2D m_Texture;
		private Rect m_Rect;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite sprite = new Sprite();
			sprite.m_Texture = texture;
			sprite.m_Rect = rect;
			return sprite;
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		// The rectangle's corners in texture space: top-left, top-right, bottom-left, bottom-right.
		public Vector2[] uv
		{
			get
			{
				float w = m_Texture == null || m_Texture.width == 0 ? 1f : m_Texture.width;
				float h = m_Texture == null || m_Texture.height == 0 ? 1f : m_Texture.height;
				float left = m_Rect.x / w, right = (m_Rect.x + m_Rect.width) / w;
				float bottom = m_Rect.y / h, top = (m_Rect.y + m_Rect.height) / h;
				return new Vector2[] { new Vector2(left, top), new Vector2(right, top), new Vector2(left, bottom), new Vector2(right, bottom) };
			}
		}
	}
}
