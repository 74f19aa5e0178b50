using System;
using UnityEngine;

/// <summary>
/// Fyber's rewarded videos. A video is always ready; played, it is watched to the end and the
/// callback is told the reward was earned.
/// </summary>
public class FyberAdsManager
{
	private static FyberAdsManager instance;

	public static FyberAdsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new FyberAdsManager();
			}
			return instance;
		}
	}

	public bool IsRewardVideoAvailable
	{
		get { return true; }
	}

	/// <summary>
	/// placementId null plays the default placement.
	/// </summary>
	public void PlayRewardVideo(string placementId, Action<bool> rewardCallback)
	{
		Debug.Log("Fyber: rewarded video " + (placementId == null ? "default" : placementId) + " watched to the end");
		if (rewardCallback != null)
		{
			rewardCallback(true);
		}
	}
}
