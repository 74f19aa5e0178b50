// Stand-in for Prime31's EtceteraAndroid: a dialog is answered at once with its first button; local notifications are recorded.
using System.Collections.Generic;
using UnityEngine;

public class EtceteraAndroid
{
	public class Notification
	{
		public int Id;
		public long SecondsFromNow;
		public string Title;
		public string Subtitle;
		public string TickerText;
	}

	public static readonly List<Notification> ScheduledNotifications = new List<Notification>();

	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		Debug.Log("Etcetera: alert \"" + title + ": " + message + "\" answered " + positiveButton);
		EtceteraAndroidManager.alertButtonClicked(positiveButton);
	}

	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText)
	{
		Notification notification = new Notification();
		notification.Id = ScheduledNotifications.Count + 1;
		notification.SecondsFromNow = secondsFromNow;
		notification.Title = title;
		notification.Subtitle = subtitle;
		notification.TickerText = tickerText;
		ScheduledNotifications.Add(notification);
		Debug.Log("Etcetera: notification " + notification.Id + " in " + secondsFromNow + " s: " + title + " - " + subtitle);
		return notification.Id;
	}

	public static void cancelAllNotifications()
	{
		ScheduledNotifications.Clear();
		Debug.Log("Etcetera: notifications cancelled");
	}
}
