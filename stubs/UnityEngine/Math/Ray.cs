// Stand-in for UnityEngine.Ray: an origin and a unit direction.
using System;

namespace UnityEngine
{
	/// <summary>
	/// The constructor scales direction to unit length, or to zero when its length is at most 1e-5,
	/// as Unity's normalizing does.
	/// </summary>
	public struct Ray
	{
		private Vector3 m_Origin;
		private Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			float len = (float)Math.Sqrt(direction.sqrMagnitude);
			m_Direction = len > 1e-5f ? direction / len : Vector3.zero;
		}

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }
	}
}
