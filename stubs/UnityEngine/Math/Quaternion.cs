// Stand-in for UnityEngine.Quaternion: rotations; Euler angles in Unity's order (z, then x, then y).
using System;

namespace UnityEngine
{
	/// <summary>
	/// This stub has no == or != operator, so comparing two rotations with == does not compile;
	/// Unity defines == as a dot product within a small tolerance of 1.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion Euler(float x, float y, float z)
		{
			return Euler(new Vector3(x, y, z));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			const double half = Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(euler.x * half), 0f, 0f, (float)Math.Cos(euler.x * half));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(euler.y * half), 0f, (float)Math.Cos(euler.y * half));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(euler.z * half), (float)Math.Cos(euler.z * half));
			return qy * qx * qz;
		}

		// Each angle in [0, 360), as Unity returns them.
		public Vector3 eulerAngles
		{
			get
			{
				double m12 = 2.0 * (y * z - w * x);
				double ex, ey, ez;
				if (Math.Abs(m12) < 0.999999)
				{
					ex = Math.Asin(-m12);
					ey = Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
					ez = Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
				}
				else
				{
					// Looking straight up or down: z folds into y.
					ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
					ey = Math.Atan2(-2.0 * (x * z - w * y), 1.0 - 2.0 * (y * y + z * z));
					ez = 0.0;
				}
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		private static float Degrees(double radians)
		{
			double d = radians * 180.0 / Math.PI % 360.0;
			if (d < 0)
				d += 360.0;
			return d >= 360.0 ? 0f : (float)d;
		}

		public static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0)
			{
				dot = -dot;
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
			}
			double wa, wb;
			if (dot > 0.9995)
			{
				wa = 1.0 - t;
				wb = t;
			}
			else
			{
				double theta = Math.Acos(dot);
				double sin = Math.Sin(theta);
				wa = Math.Sin((1.0 - t) * theta) / sin;
				wb = Math.Sin(t * theta) / sin;
			}
			Quaternion r = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y),
				(float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
			float len = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
			return new Quaternion(r.x / len, r.y / len, r.z / len, r.w / len);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v + 2w(q x v) + 2 q x (q x v)
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}
}
