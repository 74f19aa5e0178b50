// Stand-in for UnityEngine.SpriteRenderer: the sprite shown and its tint.
namespace UnityEngine
{
	public class SpriteRenderer : Renderer
	{
		private Sprite m_Sprite;
		private Color m_Color = new Color(1f, 1f, 1f, 1f);

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
