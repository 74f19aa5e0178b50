// Stand-in for UnityEngine.Screen: the display's size and density (768x1024 at 132 dpi unless the player sets them).
namespace UnityEngine
{
	public static class Screen
	{
		private static int m_Width = 768;
		private static int m_Height = 1024;
		private static float m_Dpi = 132f;
		private static int m_SleepTimeout = SleepTimeout.SystemSetting;

		public static int width
		{
			get { return m_Width; }
		}

		public static int height
		{
			get { return m_Height; }
		}

		// Settable here so that the player can stand for another device.
		public static float dpi
		{
			get { return m_Dpi; }
			set { m_Dpi = value; }
		}

		public static int sleepTimeout
		{
			get { return m_SleepTimeout; }
			set { m_SleepTimeout = value; }
		}
	}
}
