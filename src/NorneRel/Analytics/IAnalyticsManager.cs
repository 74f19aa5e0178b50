using System.Collections.Generic;

namespace NorneRel.Analytics
{
	/// <summary>
	/// Hands every analytics event on to the bridges added to it; reached through Services.
	/// </summary>
	public interface IAnalyticsManager
	{
		void AddAnalyticsBridge(IAnalyticsBridge bridge);
		void LogEvent(string eventName, Dictionary<string, string> parameters);
	}
}
