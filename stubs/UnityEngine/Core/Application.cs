// Stand-in for UnityEngine.Application: an Android player with a data folder chosen by the host.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string m_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-data");
		static int m_targetFrameRate = -1;

		public static event LogCallback logMessageReceived;

		public static string persistentDataPath
		{
			get { return m_persistentDataPath; }
			internal set { m_persistentDataPath = value; }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static int targetFrameRate
		{
			get { return m_targetFrameRate; }
			set { m_targetFrameRate = value; }
		}

		public static void OpenURL(string url)
		{
			// This stub only logs the URL, where Unity opens it.
			Debug.Log("Application.OpenURL " + url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.Quit();
		}

		/// <summary>
		/// Listeners always get an empty stack trace here, where Unity passes the trace of the log
		/// call.
		/// </summary>
		internal static void Logged(string condition, LogType type)
		{
			if (logMessageReceived != null)
				logMessageReceived(condition, string.Empty, type);
		}
	}
}
