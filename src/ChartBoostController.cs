/*
 * Subscribes in Awake to five static Chartboost events and unsubscribes the same handlers in
 * OnDestroy, so the events live only as long as this object. Each handler checks its stored slot
 * for null before calling it, so an event with no callback set does nothing. Callers fill the
 * slots through the Setup methods.
 */
using System;
using UnityEngine;
using ChartboostSDK;

/// <summary>
/// Starts Chartboost with the subclass's app id and hands the SDK's callbacks to whoever set
/// one up. Each callback slot holds one callback; setting it again replaces it.
/// </summary>
public class ChartBoostController : MonoBehaviour
{
	/// <summary>
	/// Takes only the location; didCompleteRewardedVideo drops the reward amount before calling it.
	/// </summary>
	public delegate void CompleteVideoAdDelegate(CBLocation location);

	private Action<CBLocation> cacheMoreAppCallBack;
	private Action<CBLocation> cacheVideoCallBack;
	private Action<CBLocation> closeAdCallBack;
	private Action<CBLocation> closeMoreAppCallBack;
	private CompleteVideoAdDelegate completeVideoCallBack;

	/// <summary>
	/// Awake passes this to CreateWithAppId, so a subclass must override it and AppSignature; the
	/// base gives empty strings.
	/// </summary>
	protected virtual string AppID
	{
		get { return string.Empty; }
	}

	protected virtual string AppSignature
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// True while an ad covers the game.
	/// </summary>
	public bool IsShowingImpression
	{
		get { return Chartboost.isImpressionVisible(); }
	}

	/// <summary>
	/// The events are static, so each += here needs the matching -= in OnDestroy, or a destroyed
	/// controller would keep receiving them.
	/// </summary>
	protected virtual void Awake()
	{
		Chartboost.CreateWithAppId(AppID, AppSignature);
		Chartboost.didCacheMoreApps += didCacheMoreApps;
		Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		Chartboost.didCloseInterstitial += didCloseInterstitial;
		Chartboost.didCloseMoreApps += didCloseMoreApps;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
	}

	protected virtual void OnDestroy()
	{
		Chartboost.didCacheMoreApps -= didCacheMoreApps;
		Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
		Chartboost.didCloseInterstitial -= didCloseInterstitial;
		Chartboost.didCloseMoreApps -= didCloseMoreApps;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
	}

	public void SetupCacheMoreAppCallBack(Action<CBLocation> callBack)
	{
		cacheMoreAppCallBack = callBack;
	}

	public void SetupCacheVideoCallBack(Action<CBLocation> callBack)
	{
		cacheVideoCallBack = callBack;
	}

	public void SetupCloseAdCallBack(Action<CBLocation> callBack)
	{
		closeAdCallBack = callBack;
	}

	public void SetupCloseMoreAppCallBack(Action<CBLocation> callBack)
	{
		closeMoreAppCallBack = callBack;
	}

	public void SetupCompleteVideoCallBack(CompleteVideoAdDelegate callBack)
	{
		completeVideoCallBack = callBack;
	}

	/// <summary>
	/// Drops the callbacks of shown ads. The cache callbacks, set once at start, stay.
	/// </summary>
	public void UnbindAllCallBack()
	{
		// The two cache slots are left as they are.
		closeAdCallBack = null;
		closeMoreAppCallBack = null;
		completeVideoCallBack = null;
	}

	private void didCacheMoreApps(CBLocation location)
	{
		if (cacheMoreAppCallBack != null)
		{
			cacheMoreAppCallBack(location);
		}
	}

	private void didCacheRewardedVideo(CBLocation location)
	{
		if (cacheVideoCallBack != null)
		{
			cacheVideoCallBack(location);
		}
	}

	private void didCloseInterstitial(CBLocation location)
	{
		if (closeAdCallBack != null)
		{
			closeAdCallBack(location);
		}
	}

	private void didCloseMoreApps(CBLocation location)
	{
		if (closeMoreAppCallBack != null)
		{
			closeMoreAppCallBack(location);
		}
	}

	/// <summary>
	/// The SDK reports a reward amount, but the callback receives only the location.
	/// </summary>
	private void didCompleteRewardedVideo(CBLocation location, int reward)
	{
		if (completeVideoCallBack != null)
		{
			completeVideoCallBack(location);
		}
	}
}
