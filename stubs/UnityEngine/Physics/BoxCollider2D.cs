// Stand-in for UnityEngine.BoxCollider2D: a box of a given size (1x1 by default) before the object's scale.
namespace UnityEngine
{
	public class BoxCollider2D : Collider2D
	{
		private Vector2 m_Size = Vector2.one;

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Vector2 LocalSize()
		{
			return m_Size;
		}
	}
}
