// Stand-in for UnityEngine.Physics2D: point queries against the 2D colliders of active objects.
namespace UnityEngine
{
	public static class Physics2D
	{
		// Of the colliders at the point, the one nearest the camera (lowest z) wins; on a tie the one registered last.
		public static Collider2D OverlapPoint(Vector2 point)
		{
			Collider2D best = null;
			foreach (GameObject go in Engine.LiveObjects())
			{
				foreach (Component c in go.components)
				{
					Collider2D col = c as Collider2D;
					if (col == null || !col.OverlapPoint(point))
						continue;
					if (best == null || col.transform.position.z <= best.transform.position.z)
						best = col;
				}
			}
			return best;
		}
	}
}
