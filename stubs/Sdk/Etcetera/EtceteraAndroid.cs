// Stand-in for Prime31's EtceteraAndroid: a dialog is answered at once with its first button; local notifications are logged.
using UnityEngine;

public class EtceteraAndroid
{
	static int scheduled = 0;

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log("Etcetera: alert \"" + title + ": " + message + "\" answered " + positiveButton);
		EtceteraAndroidManager.alertButtonClicked(positiveButton);
	}

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText)
	{
		scheduled++;
		Debug.Log("Etcetera: notification " + scheduled + " in " + secondsFromNow + " s: " + title + " - " + subtitle);
		return scheduled;
	}

	public static void cancelAllNotifications()
	{
		scheduled = 0;
		Debug.Log("Etcetera: notifications cancelled");
	}
}
