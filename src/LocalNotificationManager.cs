using System;
using UnityEngine;

/// <summary>
/// The notifications shown while the game is away: reminders after each of REMINDER_HOURS, and
/// one when the hearts are full again. Coming back cancels them. Subclasses give the texts.
/// </summary>
public class LocalNotificationManager
{
	private static readonly int[] REMINDER_HOURS = { 2, 24, 48, 72, 168 };

	protected virtual string getTextForInterval(int hours)
	{
		return string.Empty;
	}

	protected virtual string getTextForHeartFull()
	{
		return string.Empty;
	}

	protected virtual string getTextAction()
	{
		return string.Empty;
	}

	protected virtual string getTextTitle()
	{
		return string.Empty;
	}

	/// <summary>
	/// Replaces whatever was scheduled before.
	/// </summary>
	public void StartNotification()
	{
		CancelAllNotification();
		foreach (int hours in REMINDER_HOURS)
		{
			EtceteraAndroid.scheduleNotification(hours * 3600L, getTextTitle(), getTextForInterval(hours), getTextAction());
		}

		UserItemController hearts = UserItemHandler.GetInstance().Controller;
		if (hearts != null && !hearts.IsHeartFull())
		{
			// The next heart, then one cooldown for each further empty slot.
			int missing = hearts.GetHeartSlotCount() - hearts.Hearts;
			double seconds = hearts.GetTimeToNextHeartFulfilment().TotalSeconds + (missing - 1) * (double)PPLSDKConfig.inst.HeartCooldown;
			EtceteraAndroid.scheduleNotification((long)Math.Ceiling(seconds), getTextTitle(), getTextForHeartFull(), getTextAction());
		}
	}

	public void CancelAllNotification()
	{
		EtceteraAndroid.cancelAllNotifications();
	}
}
