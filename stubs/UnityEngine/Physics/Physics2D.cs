// Stand-in for UnityEngine.Physics2D: point queries against the 2D colliders of active objects, and the trigger events of their overlaps.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		// the pairs of colliders, one of them a trigger, that overlapped at the last step
		static List<KeyValuePair<Collider2D, Collider2D>> contacts = new List<KeyValuePair<Collider2D, Collider2D>>();

		// Of the colliders at the point, the one nearest the camera (lowest z) wins; on a tie the one registered last.
		public static Collider2D OverlapPoint(Vector2 point)
		{
			Collider2D best = null;
			foreach (Collider2D col in Colliders())
			{
				if (col.OverlapPoint(point) && (best == null || col.transform.position.z <= best.transform.position.z))
					best = col;
			}
			return best;
		}

		// Once a frame, as the physics step: a pair of colliders that starts or stops overlapping, one of them a trigger,
		// raises OnTriggerEnter2D or OnTriggerExit2D on both objects, each given the other's collider. A collider that
		// is disabled, deactivated or destroyed leaves its pairs without an exit.
		internal static void Step()
		{
			List<Collider2D> colliders = Colliders();
			List<KeyValuePair<Collider2D, Collider2D>> now = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].Overlaps(colliders[j]))
						now.Add(new KeyValuePair<Collider2D, Collider2D>(colliders[i], colliders[j]));
				}
			}
			List<KeyValuePair<Collider2D, Collider2D>> before = contacts;
			contacts = now;
			foreach (KeyValuePair<Collider2D, Collider2D> pair in now)
			{
				if (!before.Contains(pair))
					Send(pair, "OnTriggerEnter2D");
			}
			foreach (KeyValuePair<Collider2D, Collider2D> pair in before)
			{
				if (!now.Contains(pair) && pair.Key.TakesPart() && pair.Value.TakesPart())
					Send(pair, "OnTriggerExit2D");
			}
		}

		// the 2D colliders that take part, in the order their objects were registered
		static List<Collider2D> Colliders()
		{
			List<Collider2D> colliders = new List<Collider2D>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				foreach (Component c in go.components)
				{
					Collider2D col = c as Collider2D;
					if (col != null && col.TakesPart())
						colliders.Add(col);
				}
			}
			return colliders;
		}

		static void Send(KeyValuePair<Collider2D, Collider2D> pair, string message)
		{
			pair.Key.gameObject.Receive(message, pair.Value);
			pair.Value.gameObject.Receive(message, pair.Key);
		}
	}
}
