// Stand-in for UnityEngine.Collider (3D): a box around the object's position, its local size (a unit box unless a BoxCollider says) times its scale.
namespace UnityEngine
{
	public class Collider : Component
	{
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 size = LocalSize();
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x * size.x), Mathf.Abs(s.y * size.y), Mathf.Abs(s.z * size.z)));
			}
		}

		internal virtual Vector3 LocalSize()
		{
			return Vector3.one;
		}
	}
}
