// Stand-in for the Fyber ad service's rewarded videos: always ready, played on a later frame and watched to the end.
using System;
using UnityEngine;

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
		// The video comes back on a later frame, as the SDK's does: the caller logs its start first.
		GameObject video = new GameObject("FyberVideo");
		video.AddComponent<Video>().Play(placementId == null ? "default" : placementId, rewardCallback);
	}

	private class Video : MonoBehaviour
	{
		public void Play(string placement, Action<bool> rewardCallback)
		{
			StartCoroutine(watch(placement, rewardCallback));
		}

		private System.Collections.IEnumerator watch(string placement, Action<bool> rewardCallback)
		{
			yield return null;
			Debug.Log("Fyber: rewarded video " + placement + " watched to the end");
			Destroy(gameObject);
			if (rewardCallback != null)
			{
				rewardCallback(true);
			}
		}
	}
}
