// Stand-in for UnityEngine.Collider (3D): a unit box around the object's position, sized by its scale.
namespace UnityEngine
{
	public class Collider : Component
	{
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}
}
