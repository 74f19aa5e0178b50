// Stand-in for ChartboostSDK.Chartboost: a cached ad is ready at once; a shown ad covers the game, then is reported watched to the end and closed on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public class Chartboost : MonoBehaviour
	{
		static Chartboost instance;
		static List<CBLocation> cachedRewardedVideos = new List<CBLocation>();
		// True from the call that shows an ad until its end is reported.
		static bool showingImpression = false;

		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didCacheMoreApps;
		public static event Action<CBLocation> didCloseMoreApps;

		public static Chartboost CreateWithAppId(string appId, string appSignature)
		{
			Debug.Log("Chartboost: started for app " + appId);
			GameObject owner = new GameObject("Chartboost");
			DontDestroyOnLoad(owner);
			instance = owner.AddComponent<Chartboost>();
			return instance;
		}

		public static bool isImpressionVisible()
		{
			return showingImpression;
		}

		public static void cacheInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: cache interstitial " + location);
		}

		public static void showInterstitial(CBLocation location)
		{
			Debug.Log("Chartboost: show interstitial " + location);
			show(delegate
			{
				if (didCloseInterstitial != null)
					didCloseInterstitial(location);
			});
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			Debug.Log("Chartboost: cache rewarded video " + location);
			if (!cachedRewardedVideos.Contains(location))
				cachedRewardedVideos.Add(location);
			if (didCacheRewardedVideo != null)
				didCacheRewardedVideo(location);
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return cachedRewardedVideos.Contains(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			Debug.Log("Chartboost: show rewarded video " + location);
			show(delegate
			{
				// The reward is set on the ad network's dashboard; one here.
				if (didCompleteRewardedVideo != null)
					didCompleteRewardedVideo(location, 1);
			});
		}

		// The SDK reports an ad's end on a later frame, after the caller has gone on.
		static void show(Action reportEnd)
		{
			showingImpression = true;
			instance.StartCoroutine(endLater(reportEnd));
		}

		static IEnumerator endLater(Action reportEnd)
		{
			yield return null;
			showingImpression = false;
			reportEnd();
		}

		public static void cacheMoreApps(CBLocation location)
		{
			Debug.Log("Chartboost: cache more apps " + location);
			if (didCacheMoreApps != null)
				didCacheMoreApps(location);
		}

		public static void showMoreApps(CBLocation location)
		{
			Debug.Log("Chartboost: show more apps " + location);
			show(delegate
			{
				if (didCloseMoreApps != null)
					didCloseMoreApps(location);
			});
		}
	}
}
