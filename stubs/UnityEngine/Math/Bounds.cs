// Stand-in for UnityEngine.Bounds: an axis-aligned box, as colliders report it.
namespace UnityEngine
{
	public struct Bounds
	{
		private Vector3 m_Center;
		private Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 min { get { return m_Center - m_Extents; } }
		public Vector3 max { get { return m_Center + m_Extents; } }

		// True when the ray meets the box ahead of its origin (or starts inside it).
		public bool IntersectRay(Ray ray)
		{
			Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
				float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float l = i == 0 ? lo.x : i == 1 ? lo.y : lo.z;
				float h = i == 0 ? hi.x : i == 1 ? hi.y : hi.z;
				if (Mathf.Abs(di) < 1e-8f)
				{
					if (oi < l || oi > h)
						return false;
					continue;
				}
				float t1 = (l - oi) / di, t2 = (h - oi) / di;
				if (t1 > t2)
				{
					float s = t1;
					t1 = t2;
					t2 = s;
				}
				if (t1 > near)
					near = t1;
				if (t2 < far)
					far = t2;
				if (near > far)
					return false;
			}
			return far >= 0f;
		}
	}
}
