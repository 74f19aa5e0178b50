// Stand-in for UnityEngine.BoxCollider: a collider box of a set size in the object's own space (a prefab's sprite size).
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override Vector3 LocalSize()
		{
			return size;
		}
	}
}
