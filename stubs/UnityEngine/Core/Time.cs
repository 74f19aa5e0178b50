// Stand-in for UnityEngine.Time: game time advancing a fixed 1/60 s a frame.
namespace UnityEngine
{
	public static class Time
	{
		const float Step = 1f / 60f;
		// kept in double so that whole seconds of frames add up exactly
		static double m_time;
		static double m_levelLoadTime;

		public static float time
		{
			get { return (float)m_time; }
		}

		public static float deltaTime
		{
			get { return Step; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(m_time - m_levelLoadTime); }
		}

		public static float realtimeSinceStartup
		{
			// no time scale here, so real time is game time
			get { return (float)m_time; }
		}

		internal static void Advance()
		{
			m_time += 1.0 / 60.0;
		}

		internal static void LevelLoaded()
		{
			m_levelLoadTime = m_time;
		}

		internal static void Reset()
		{
			m_time = 0;
			m_levelLoadTime = 0;
		}
	}
}
