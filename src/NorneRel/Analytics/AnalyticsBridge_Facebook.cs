using System.Collections.Generic;
using UnityEngine;

namespace NorneRel.Analytics
{
	/// <summary>
	/// Facebook app events: the app is reported active at each session start, and events are logged
	/// as sent.
	/// </summary>
	public class AnalyticsBridge_Facebook : IAnalyticsBridge
	{
		public void StartSession()
		{
			Debug.Log("Facebook analytics: app activated");
		}

		public void EndSession()
		{
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			Debug.Log("Facebook analytics: event " + eventName + " " + AnalyticsCenter.Describe(parameters));
		}
	}
}
