// Stand-in for UnityEngine.TextMesh: the text shown and its colour.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		private string m_Text = string.Empty;
		private Color m_Color = new Color(1f, 1f, 1f, 1f);

		public string text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}
}
