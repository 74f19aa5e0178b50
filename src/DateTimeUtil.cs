using System;
using System.Globalization;
using NorneRel;
using UnityEngine;

/// <summary>
/// The time the game's dated events go by. With AllowServerChecks it follows the data server's
/// clock (the Date of one answer from it), so changing the device clock does not move them; until
/// that answer is in, and without server checks, it is the device's clock.
/// </summary>
public class DateTimeUtil
{
	private static DateTimeUtil inst;

	public static DateTimeUtil Inst
	{
		get
		{
			if (inst == null)
			{
				inst = new DateTimeUtil();
			}
			return inst;
		}
	}

	private bool allowServerChecks;
	private WWW serverTimeRequest;
	private TimeSpan serverOffset = TimeSpan.Zero;

	public bool AllowServerChecks
	{
		get { return allowServerChecks; }
		set
		{
			allowServerChecks = value;
			if (allowServerChecks && serverTimeRequest == null)
			{
				serverTimeRequest = new WWW(ServicesConfig.inst.GetURL(ServicesConfigData.Server.Datacubes));
			}
		}
	}

	public DateTime UtcNow
	{
		get
		{
			if (!allowServerChecks)
			{
				return DateTime.UtcNow;
			}
			readServerTime();
			return DateTime.UtcNow + serverOffset;
		}
	}

	private void readServerTime()
	{
		if (serverTimeRequest == null || !serverTimeRequest.isDone)
		{
			return;
		}
		string date;
		DateTime serverTime;
		if (serverTimeRequest.responseHeaders.TryGetValue("DATE", out date)
			&& DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out serverTime))
		{
			serverOffset = serverTime - DateTime.UtcNow;
		}
		else
		{
			Debug.LogWarning("DateTimeUtil: no server time, using the device clock");
		}
		serverTimeRequest = null;
	}
}
