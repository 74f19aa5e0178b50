// Stand-in for UnityEngine.Debug: writes the log to standard output and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static bool m_isDebugBuild;

		public static bool isDebugBuild
		{
			get { return m_isDebugBuild; }
			internal set { m_isDebugBuild = value; }
		}

		public static void Log(object message)
		{
			Write(message, LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write(message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write(message, LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Write(exception, LogType.Exception);
		}

		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log)
				Console.WriteLine(text);
			else
				Console.WriteLine(type + ": " + text);
			Application.Logged(text, type);
		}
	}
}
