using System.Collections.Generic;
using UnityEngine;

namespace NorneRel.Analytics
{
	/// <summary>
	/// The analytics manager: keeps the bridges and the session, and sends each event to every
	/// bridge.
	/// </summary>
	public class AnalyticsCenter : IAnalyticsManager
	{
		private static AnalyticsCenter instance;
		private List<IAnalyticsBridge> bridges = new List<IAnalyticsBridge>();
		private bool inSession;

		public static AnalyticsCenter getInstance()
		{
			if (instance == null)
			{
				instance = new AnalyticsCenter();
			}
			return instance;
		}

		/// <summary>
		/// A bridge added during a session starts its own session at once.
		/// </summary>
		public void AddAnalyticsBridge(IAnalyticsBridge bridge)
		{
			if (bridges.Contains(bridge))
			{
				return;
			}
			bridges.Add(bridge);
			if (inSession)
			{
				bridge.StartSession();
			}
		}

		public void startSession()
		{
			if (inSession)
			{
				return;
			}
			inSession = true;
			foreach (IAnalyticsBridge bridge in bridges)
			{
				bridge.StartSession();
			}
		}

		public void endSession()
		{
			if (!inSession)
			{
				return;
			}
			inSession = false;
			foreach (IAnalyticsBridge bridge in bridges)
			{
				bridge.EndSession();
			}
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("[Analytics] " + eventName + " " + Describe(parameters));
			}
			foreach (IAnalyticsBridge bridge in bridges)
			{
				bridge.LogEvent(eventName, parameters);
			}
		}

		/// <summary>
		/// The parameters as "key=value" pairs joined by ';', e.g. "level=3;star=2".
		/// </summary>
		public static string Describe(Dictionary<string, string> parameters)
		{
			if (parameters == null)
			{
				return string.Empty;
			}
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in parameters)
			{
				pairs.Add(pair.Key + "=" + pair.Value);
			}
			return string.Join(";", pairs.ToArray());
		}
	}
}
