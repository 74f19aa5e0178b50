// Stand-in for UnityEngine.Random: Unity's xorshift128 generator, int Range excludes max, float Range includes it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(Environment.TickCount);
		}

		public static int seed
		{
			set { InitState(value); }
		}

		private static void InitState(int value)
		{
			s0 = (uint)value;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		private static uint Next()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// min > max gives a number in (max, min], as Unity does.
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + (long)(Next() % (uint)((long)max - min)));
			if (min > max)
				return (int)(min - (long)(Next() % (uint)((long)min - max)));
			return min;
		}

		public static float Range(float min, float max)
		{
			float t = (Next() & 0x7FFFFF) * (1f / 8388607f);
			return min + (max - min) * t;
		}
	}
}
