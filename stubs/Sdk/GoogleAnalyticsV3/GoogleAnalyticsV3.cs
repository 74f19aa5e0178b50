// Stand-in for Google Analytics' GoogleAnalyticsV3 component: logs the screens and events it is sent.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics: screen " + title);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("GoogleAnalytics: event " + eventCategory + "/" + eventAction + "/" + eventLabel + " = " + value);
	}
}
