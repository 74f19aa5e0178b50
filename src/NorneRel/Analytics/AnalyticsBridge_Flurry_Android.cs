using System.Collections.Generic;
using UnityEngine;

namespace NorneRel.Analytics
{
	/// <summary>
	/// Flurry sessions and events under the API key given in setData.
	/// </summary>
	public class AnalyticsBridge_Flurry_Android : IAnalyticsBridge
	{
		private string apiKey = string.Empty;

		/// <summary>
		/// Reads "APIKey"; other entries are ignored.
		/// </summary>
		public void setData(Dictionary<string, string> data)
		{
			if (data.ContainsKey("APIKey"))
			{
				apiKey = data["APIKey"];
			}
		}

		public void StartSession()
		{
			Debug.Log("Flurry: session start (key " + apiKey + ")");
		}

		public void EndSession()
		{
			Debug.Log("Flurry: session end");
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			Debug.Log("Flurry: event " + eventName + " " + AnalyticsCenter.Describe(parameters));
		}
	}
}
