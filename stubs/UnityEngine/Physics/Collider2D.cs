// Stand-in for UnityEngine.Collider2D: a box in the xy plane around the object's position, sized by its scale (unrotated).
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		// set by the scene: overlaps with this collider raise OnTriggerEnter2D and OnTriggerExit2D (Physics2D.Step)
		public bool isTrigger { get; set; }

		// The box's size before scaling: a unit square unless the collider says otherwise.
		internal virtual Vector2 LocalSize()
		{
			return Vector2.one;
		}

		public Bounds bounds
		{
			get
			{
				Vector2 size = LocalSize();
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f));
			}
		}

		// Only a collider of an active object that is enabled takes part.
		public bool OverlapPoint(Vector2 point)
		{
			if (!TakesPart())
				return false;
			Bounds b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}

		internal bool TakesPart()
		{
			return !destroyed && enabled && gameObject.activeInHierarchy;
		}

		// The two boxes overlap in the xy plane.
		internal bool Overlaps(Collider2D other)
		{
			Bounds a = bounds, b = other.bounds;
			return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
		}
	}
}
