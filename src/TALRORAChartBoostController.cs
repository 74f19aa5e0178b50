/*
 * Drives Chartboost ads for the game. Start stores the singleton, registers the cache callbacks,
 * then requests interstitials, More Apps and the heart refill rewarded video. Static flags record
 * whether More Apps and the video are cached: the callbacks set them, and
 * IsVideoRewardCachedComplete overwrites the video flag with the SDK's own answer. The show
 * methods display an ad at a location and report its start to the event wrapper.
 */
using UnityEngine;
using ChartboostSDK;

public class TALRORAChartBoostController : ChartBoostController 
{
	private static bool isCacheVideo = false;

	private static bool isCacheMoreApp = false;
    public static bool IsCachMoreAppReady
	{
		get{ return isCacheMoreApp;}
	}

	public static bool IsCachVideoIsReady
    {
        get { return isCacheVideo; }
    }

	private static TALRORAChartBoostController instance;
	/// <summary>
	/// Returns null until Start has run on an instance.
	/// </summary>
	public static TALRORAChartBoostController GetInstance()
	{
		return instance;
	}
	protected override string AppID
	{
		get { return "YOUR_CHARTBOOST_APP_ID"; }
	}

	protected override string AppSignature
	{
		get { return "YOUR_CHARTBOOST_APP_SIGNATURE"; }
	}

	public void Start()
	{
		instance = this;
		// The callbacks are set before the cache requests go out, so they are in place when a
		// cache completes.
		SetupCacheMoreAppCallBack(didCachMoreAppCallBack);
		SetupCacheVideoCallBack(didCacheVideoAds);
		cacheAds();
		cachMoreApp();
		cachVideoAds();	

		Debug.LogWarning ("UUID: " + SystemInfo.deviceUniqueIdentifier);
	}

	public static  void SetCacheMoreAppStatus(bool status)
	{
		isCacheMoreApp = status;
	}

	public void ShowAds(CBLocation cbLocation)
	{
		Chartboost.showInterstitial(cbLocation);
		StandardEventWrapper.GetInstance().MarketingStaticAdsPresentStart("chartboost");
	}

	public void ShowVideoAds(CBLocation cbLocation)
	{
		Debug.LogWarning ("TALRORAChartBoostController.ShowVideoAds: " + cbLocation);
		Chartboost.showRewardedVideo (cbLocation);
		StandardEventWrapper.GetInstance ().MarketingVideoAdsPresentStart ("chartboost");
	}

	/// <summary>
	/// Asks the SDK whether the location has a video and stores the answer in isCacheVideo, so
	/// IsCachVideoIsReady reflects the last query.
	/// </summary>
	public bool IsVideoRewardCachedComplete (CBLocation location)
	{
		isCacheVideo =  Chartboost.hasRewardedVideo (location);

		Debug.LogWarning ("TALRORAChartBoostController.IsVideoRewardCachedComplete :" + location + " Result :" +isCacheVideo);
		return isCacheVideo;
	}

	public void ShowMoreApp()
	{
		Debug.LogWarning ("TALRORAChartBoostController.ShowMoreApp ");
		// Debug builds use the debug More Apps location and release builds the normal one.
		// cachMoreApp makes the same choice, so the shown and cached locations match.
		if(Debug.isDebugBuild) {
			Chartboost.showMoreApps(JNCCBLocation.MoreAppDebug);
		}
		else {
			Chartboost.showMoreApps(JNCCBLocation.MoreApp);
		}
	}

	private void cacheAds()
	{
		Chartboost.cacheInterstitial(JNCCBLocation.IngamePauseScreen);
		Chartboost.cacheInterstitial(JNCCBLocation.FailConclusion);
		Chartboost.cacheInterstitial(JNCCBLocation.QuiteGame);
	}

	private void cachMoreApp()
	{
		Debug.LogWarning ("TALRORAChartBoostController.cachMoreApp");
		if(Debug.isDebugBuild)
		{
			Chartboost.cacheMoreApps(JNCCBLocation.MoreAppDebug);
		}else {
			Chartboost.cacheMoreApps(JNCCBLocation.MoreApp);
		}
	}

	private void cachVideoAds()
	{
		// Cleared before requesting, so IsCachVideoIsReady stays false until the cache callback
		// fires.
		isCacheVideo = false;
		Debug.LogWarning ("TALRORAChartBoostController.cachVideoAds");
		Chartboost.cacheRewardedVideo (JNCCBLocation.HeartRefillVideo);
	}

	private void didCachMoreAppCallBack(CBLocation location)
	{
		Debug.LogWarning("TALRORAChartBoostController.didCachMoreAppCallBack :" + location);

		isCacheMoreApp = true;
	}	

	private void didCacheVideoAds(CBLocation location)
	{
		Debug.LogWarning("TALRORAChartBoostController.didCacheVideoAds :" + location);
		// After setting the flag, re-queries the heart refill location, and that answer overwrites
		// the flag.
		isCacheVideo = true;

		Debug.LogWarning ("TALRORAChartBoostController.didCacheVideoAds CacheStatus :" + isCacheVideo);
		IsVideoRewardCachedComplete (JNCCBLocation.HeartRefillVideo);
	}
}
