// Stand-in for UnityEngine.Time: game time advancing a fixed 1/60 s a frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		const float Step = 1f / 60f;
		// kept in double so that whole seconds of frames add up exactly
		static double m_time;
		static float m_deltaTime = Step;
		static float m_timeScale = 1f;
		static double m_realtime;
		static double m_levelLoadTime;

		public static float time
		{
			get { return (float)m_time; }
		}

		public static float deltaTime
		{
			get { return m_deltaTime; }
		}

		public static float timeScale
		{
			get { return m_timeScale; }
			set { m_timeScale = value; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(m_time - m_levelLoadTime); }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)m_realtime; }
		}

		internal static void Advance()
		{
			m_deltaTime = Step * m_timeScale;
			m_time += m_timeScale / 60.0;
			m_realtime += 1.0 / 60.0;
		}

		internal static void LevelLoaded()
		{
			m_levelLoadTime = m_time;
		}

		internal static void Reset()
		{
			m_time = 0;
			m_deltaTime = Step;
			m_timeScale = 1f;
			m_realtime = 0;
			m_levelLoadTime = 0;
		}
	}
}
