using System.Collections.Generic;

namespace NorneRel.Analytics.Events.Api
{
	/// <summary>
	/// Plain data holder with public fields and no checks; eventPayload starts null until a caller
	/// assigns a dictionary.
	/// </summary>
	public class CustomEventData
	{
		/// <summary>
		///  name of event
		/// </summary>
		public string eventName;
		/// <summary>
		/// 	information you would like to carry with your event
		/// </summary>
		public Dictionary<string, object> eventPayload;
	}
}
