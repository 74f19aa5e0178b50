using System.Collections.Generic;

namespace NorneRel.Analytics
{
	/// <summary>
	/// Sends events to Google Analytics: the event name as category, its parameters as action.
	/// </summary>
	public class AnalyticsBridge_Google : IAnalyticsBridge
	{
		private GoogleAnalyticsV3 googleAnalytics;

		public AnalyticsBridge_Google(GoogleAnalyticsV3 googleAnalytics)
		{
			this.googleAnalytics = googleAnalytics;
		}

		public void StartSession()
		{
		}

		public void EndSession()
		{
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			// Main's serialized field may be left empty in a scene.
			if (googleAnalytics == null)
			{
				return;
			}
			googleAnalytics.LogEvent(eventName, AnalyticsCenter.Describe(parameters), string.Empty, 0);
		}
	}
}
