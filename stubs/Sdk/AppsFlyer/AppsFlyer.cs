// Stand-in for the AppsFlyer SDK: logs what it is sent.
using UnityEngine;

public class AppsFlyer
{
	static string devKey = "";

	public static void setAppsFlyerKey(string key)
	{
		devKey = key;
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer: app launch (key " + devKey + ")");
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Debug.Log("AppsFlyer: event " + eventName + " = " + eventValue);
	}
}
