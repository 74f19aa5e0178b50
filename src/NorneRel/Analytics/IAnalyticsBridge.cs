using System.Collections.Generic;

namespace NorneRel.Analytics
{
	/// <summary>
	/// One analytics service's side of the analytics center.
	/// </summary>
	public interface IAnalyticsBridge
	{
		void StartSession();
		void EndSession();
		void LogEvent(string eventName, Dictionary<string, string> parameters);
	}
}
