/*
 * Offers the player ways to gain hearts when they are out of them or want to top up: ask friends,
 * buy every empty slot with gold, or watch a rewarded video from either of two ad sources. Start
 * applies the stored mode, subscribes to gold changes (undone in OnDestroy) and decides whether
 * the video button appears. Each frame, Update reprices the refill, drives the countdown text and
 * drains scene-state messages so another scene can close the popup. ProcessInput hands a touch to
 * the buttons in a fixed order, and closing in out-of-hearts mode sends the player to level
 * select.
 */
using System;
using UnityEngine;
using NewPopup;

public class HeartRefillPopup : SnapCenterPopup
{
	public const int REWARD_HEART_VIDEO_ANDROID = 1;
	public const int REWARD_HEART_VIDEO_IOS = 1;
	
	public Sprite SadFace, HappyFace;
	public Transform Cube;
	public TextCtrl Title, RefillCost, TimerText, RefillHeartText;
	public Transform MaskObj;
	public TextCtrl plusOne;
	public Button2D ButtonAskFriends, ButtonRefill,buttonClose;
	public Button2D ButtonGetVideoReward;

	/// <summary>
	/// Signature of the hook set through SetupBriefPopupCallBack; it runs only after a gold refill
	/// succeeds.
	/// </summary>
	public delegate void UpdateBriefPopupCallBack ();

	/// <summary>
	/// Gold price for filling every empty heart slot, recomputed each frame by updateRefillCost and
	/// never below zero.
	/// </summary>
	private int costForRefill;
	/// <summary>
	/// Set by setMode; besides the title and face, it decides whether closing loads level select
	/// and whether a purchase spawns the brief popup.
	/// </summary>
	private HeartRefillPopupMode popupMode;
	private UserItemController userItemController;
	private UpdateBriefPopupCallBack briefPopupCallBack;
	/// <summary>
	/// Follows DidBecomeActive and DidBecomeDeactive, so the back key closes the popup only while
	/// it is the active one.
	/// </summary>
	private bool isActive;
	/// <summary>
	/// The Init parameter, passed to analytics when a video reward arrives.
	/// </summary>
	private string openFrom;

	static Action<bool,string[]> cap;

	public enum HeartRefillPopupMode
	{
		OutOfHeartsMode,
		FillUpHeartsMode
	};

	public override void Start ()
	{
		base.Start ();
		toShow = true;
		// If setMode was not called before Start, popupMode still holds its default,
		// OutOfHeartsMode, so the sad face and out-of-hearts title appear.
		setMode (popupMode);
		// Must be assigned before setVisibleOfVideoButton below, which reads Hearts from it.
		userItemController = UserItemHandler.GetInstance ().Controller;
		CYROTO.GoldStore.OnGoldChanged += new GoldStore.GoldChangeHandler (updateGold);
		// Asking friends needs a logged-in account, so the button is disabled otherwise.
		ButtonAskFriends.EnableButton (CYROTO.IsLoggedIn);
		// Runs the handler once with no item, so the display matches the current gold before any
		// change event arrives.
		updateGold (null, default(string));
		var currentLevelDataTALRORA = LevelDataManager.GetSelectedLevelData ();
		setVisibleOfVideoButton ();
		SceneStateManager.SetCurrentSceneState (SceneStateManager.SceneStateType.HeartRefillPopup);
	}

	public override void Init (string param)
	{
		base.Init (param);
		openFrom = param;
	}

	void setVisibleOfVideoButton ()
	{
		// The in-house video is offered only when an ad is ready and hearts are exactly zero. The
		// other provider's cached video is checked separately, and setShowRewardButton still hides
		// the button when hearts are full.
		bool showWatchVideoButton = VideoAdsController.GetInstance ().IsVideoAdReady ("HeartRefillPopup", "0") && userItemController.Hearts == 0;
		Debug.LogWarning ("HeartRefillPopup:setVisibleOfVideoButton showWatchVideoButton: " + showWatchVideoButton);
		setShowRewardButton (checkIsChartboosRewardAvaliable () || showWatchVideoButton);
	}

	void OnDestroy ()
	{
		// The new delegate wraps the same method on the same instance, so it compares equal and
		// removes the handler added in Start.
		CYROTO.GoldStore.OnGoldChanged -= new GoldStore.GoldChangeHandler (updateGold);
	}

	private void updateGold (Soomla.Store.PurchasableVirtualItem item, string message)
	{
		updateGold ();
	}

	private void updateGold (int gold)
	{
		updateGold ();
	}

	private void updateGold ()
	{
	}

	/// <summary>
	/// Buttons are tried in order: close, ask friends, refill, video. The first that claims the ray
	/// ends the method with true; false lets the input pass on.
	/// </summary>
	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null) {
			if (buttonClose.ProcessInput (pressed, hold, released, ray)) {
				closePopup ();
				return true;
			}
		}

		if (ButtonAskFriends != null) {
			if (ButtonAskFriends.ProcessInput (pressed, hold, released, ray)) {
				
				// The message ids are sent whenever the list is not null, even when success is
				// false; analytics and the install tracker run only on success.
				CYROTO.RequestCenter.AskFromFriend(NorneRel.Request.RequestData.ItemType.Heart,(success, messageIdList)=>{
					if (success)
					{
						AnalyticsHelper.getInstance ().ViralAction (Analytics.ViralActionType.Action_304_RequestHeart);
						AppsFlyerAdsEventTracker tracker = AdsEventCenter.GetInstance ().GetTracker<AppsFlyerAdsEventTracker> ();
						if (tracker != null) {
							tracker.TrackRequestGate ();
						} else {
							Debug.LogError ("AppsFlyerAdsEventTracker is null!!! It must be something wrong with it");
						}
					}

					if (messageIdList != null) {
						StandardEventWrapper.GetInstance ().SendMessage (messageIdList, NorneRel.Request.RequestData.ItemType.Heart.ToString ());
					}
				},0);
				return true;
			}
		}

		if (ButtonRefill != null) {
			if (ButtonRefill.ProcessInput (pressed, hold, released, ray)) {
				AnalyticsHelper.getInstance ().SelectItem (AnalyticsHelper.ItemType.RefillHeart);
				// Empty slots are the slot count minus the current hearts. For example, 5 slots
				// with 2 hearts gives 3, and that count is both priced and added on success.
				int heartsEmpty = UserItemHandler.GetInstance ().Controller.GetHeartSlotCount () - userItemController.Hearts;
				
				GoldBuyHelper.BuyHeart(heartsEmpty,purchaseSuccessful=>{
					if (purchaseSuccessful)
					{
						AnalyticsHelper.getInstance ().GetItem (AnalyticsHelper.ItemType.RefillHeart);
						Debug.LogWarning("HeartRefillPopup AddHeart");
						userItemController.AddHeart ((uint)heartsEmpty);
						// Order after a purchase: despawn this popup, run the caller's hook, then,
						// only in out-of-hearts mode, open the brief popup.
						PopupInSceneManager.inst.DespawnPopup (this, false, false);

						if(briefPopupCallBack!=null){
							briefPopupCallBack ();
						}

						if(popupMode == HeartRefillPopupMode.OutOfHeartsMode){
							PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup,string.Empty);
						}
					}
				},Analytics.ScreenType.HeartRefillScreen);

				return true;
			}
		}

		// The button is hidden by setShowRewardButton when no video is offered, so a hidden button
		// is never asked to handle input.
		if (ButtonGetVideoReward != null && ButtonGetVideoReward.gameObject.activeInHierarchy) {
			if (ButtonGetVideoReward.ProcessInput (pressed, hold, released, ray)) {
				// A cached provider video is preferred. Otherwise the reward listener is attached
				// before the ad is triggered so the reward cannot arrive unheard;
				// recieveRewardFromVideoAdCenter detaches it.
				if (checkIsChartboosRewardAvaliable()) {
					TALRORAChartBoostController.GetInstance().ShowVideoAds(JNCCBLocation.HeartRefillVideo);
				} else {
					VideoAdsController.GetInstance().OnRecieveReward.AddListener(recieveRewardFromVideoAdCenter);
					LevelData currentLevelDataTALRORA = LevelDataManager.GetSelectedLevelData ();
					VideoAdsController.GetInstance().TriggerVideoAds("HeartRefillPopup",string.Empty);
				}
				
				return true;
			}
		}

		return false;
	}

	public void SetupBriefPopupCallBack (UpdateBriefPopupCallBack callBack)
	{
		briefPopupCallBack = callBack;
	}

	public override void Update ()
	{
		base.Update ();
		updateRefillCost ();
		TimeSpan toNextHeart = userItemController.GetTimeToNextHeartFulfilment ();


		// The timer shows FULL and refilling is disabled when no countdown remains, the hearts are
		// full, or the time has gone negative.
		if ( toNextHeart == TimeSpan.Zero || userItemController.IsHeartFull() || toNextHeart.TotalSeconds < 0)
		{
			TimerText.Text = "FULL";
			float maskY = 32f;
			plusOne.gameObject.SetActive( false );
			ButtonRefill.EnableButton( false );
			if ( ButtonRefill.DoLeadingAnimation ) ButtonRefill.DoLeadingAnimation = false;
		}
		else {
			// Seconds is truncated, so one is added to count the partial second. With 1:30.4 left,
			// the text reads "in 01:31".
			TimerText.Text = "in " + toNextHeart.Minutes.ToString("00") + ":" + (toNextHeart.Seconds+1).ToString("00");
			float maskY = (float)( 32d - ( 32d * ( toNextHeart.TotalSeconds / CYROTOConfig.inst.HeartCooldown ) ) );
		}

		// Escape is the Android back key; it closes the popup only while the popup is active.
		if (isActive && Input.GetKeyDown(KeyCode.Escape)) {
			closePopup();
		}

		CheckSceneStateMessage();
	}

	public override void DidBecomeActive ()
	{
		base.DidBecomeActive ();
		isActive = true;
	}

	public override void DidBecomeDeactive ()
	{
		base.DidBecomeDeactive ();
		isActive = false;
	}

	/// <summary>
	/// Stores the mode and swaps the title text and the face sprite on Cube. Title and Cube must
	/// already be assigned, because Start calls this.
	/// </summary>
	public void setMode (HeartRefillPopupMode mode)
	{
		popupMode = mode;

		switch( mode )
		{
			case HeartRefillPopupMode.OutOfHeartsMode:
				Title.Text = Localization.T("OutOfHearts");
				Cube.GetComponent<SpriteRenderer>().sprite = SadFace;
				break;
			case HeartRefillPopupMode.FillUpHeartsMode:
				Title.Text = Localization.T("FillUpHearts");
				Cube.GetComponent<SpriteRenderer>().sprite = HappyFace;
				break;
		}
	}

	/// <summary>
	/// Restores the previous scene state before despawning. In out-of-hearts mode it then loads
	/// level select, unless the current scene name already contains "LevelSelect".
	/// </summary>
	private void closePopup ()
	{
		SceneStateManager.SwitchToPreviousScene ();
		PopupInSceneManager.inst.DespawnPopup (this, false, false);
		if (popupMode == HeartRefillPopupMode.OutOfHeartsMode && !SceneManager.inst.currentSceneName.Contains ("LevelSelect")) {
			SceneManager.inst.LoadScene ("LevelSelect", false, true);
		}
	}

	private void updateRefillCost ()
	{
		// A negative price is clamped to zero. The label is rewritten only when the text changes.
		// At zero cost the refill label is hidden, and nothing here shows it again.
		int heartsEmpty = UserItemHandler.GetInstance ().Controller.GetHeartSlotCount () - userItemController.Hearts;
		costForRefill = GoldBuyHelper.GetRefillHeartPrice(heartsEmpty);
		if(costForRefill <0){
			costForRefill = 0;
		}
		if (costForRefill.ToString () != RefillCost.Text) {
			RefillCost.Text = costForRefill.ToString ();
		}
		if (costForRefill == 0) {
			RefillHeartText.gameObject.SetActive (false);
		}
	}

	private void setShowRewardButton (bool show)
	{
		// Full hearts override the caller's request, so the button stays hidden whatever show was
		// passed in.
		if (UserItemHandler.GetInstance ().Controller.Hearts == UserItemHandler.GetInstance ().Controller.GetHeartSlotCount()) {
			Debug.LogWarning ("HeartRefillPopup:setShowRewardButton : HEART FULL");
			show = false;
		}

		if (show) {
			Debug.LogWarning ("HeartRefillPopup:setShowRewardButton : SHOW"); 
			ButtonGetVideoReward.gameObject.SetActive (true);
			// Each time the button is shown it is reinitialised and the completion callback is
			// registered again with the provider controller.
			ButtonGetVideoReward.Initialize ();
			ButtonGetVideoReward.Start ();
			TALRORAChartBoostController.GetInstance ().SetupCompleteVideoCallBack (new ChartBoostController.CompleteVideoAdDelegate (completeWatchVideoCallBack));
		} else {
			Debug.LogWarning ("HeartRefillPopup:setShowRewardButton : HIDE");
			ButtonGetVideoReward.gameObject.SetActive (false);
		}
	}

	private bool checkIsChartboosRewardAvaliable ()
	{
		Debug.LogWarning ("HeartRefillPopup:checkIsChartboosRewardAvaliable Cache: " + TALRORAChartBoostController.IsCachVideoIsReady + " Check : " + TALRORAChartBoostController.GetInstance ().IsVideoRewardCachedComplete (JNCCBLocation.HeartRefillVideo));
		// True if either the static cache flag or the per-location cache check reports a ready
		// video.
		return TALRORAChartBoostController.IsCachVideoIsReady || TALRORAChartBoostController.GetInstance ().IsVideoRewardCachedComplete(JNCCBLocation.HeartRefillVideo);
	}

	private void completeWatchVideoCallBack (ChartboostSDK.CBLocation location)
	{
		Debug.LogWarning ("HeartRefillPopup:completeWatchVideoCallBack Location:" + location);
		// A finished provider video grants at most one heart. With 3 empty slots, heartsEmpty is
		// 3, so one heart is added; when full, heartsEmpty is 0 and AddHeart(0) is called.
		int heartsEmpty = UserItemHandler.GetInstance ().Controller.GetHeartSlotCount () - userItemController.Hearts;
		heartsEmpty = Mathf.Abs (heartsEmpty);
		Debug.LogWarning ("HeartRefillPopup:completeWatchVideoCallBack Empthy Heart:" + heartsEmpty);

		StandardEventWrapper.GetInstance ().MarketingAdsPresentComplete ("chartboost");

		if (heartsEmpty >= 1) {
			userItemController.AddHeart (1);
		} else {
			userItemController.AddHeart ((uint)heartsEmpty);
		}

		// Hides the button after each reward.
		setShowRewardButton (false);
	}

	private void closeVideoCallBack (ChartboostSDK.CBLocation location)
	{
		Debug.LogWarning ("HeartRefillPopup:closeVideoCallBack Location:" + location);
	}

	private void dismissVideoCallBack (ChartboostSDK.CBLocation location)
	{
		Debug.LogWarning ("HeartRefillPopup:dismissVideoCallBack Location:" + location);
	}
	private void recieveRewardFromVideoAdCenter(string reward)
	{

		Debug.LogWarning ("HeartRefillPopup: recieveRewardFromVideoAdCenter Reward: " + reward);
		// The listener is removed first, so each trigger grants at most one reward. Only the exact
		// string "1Heart" adds a heart; visibility and analytics are updated in every case.
		VideoAdsController.GetInstance().OnRecieveReward.RemoveListener(recieveRewardFromVideoAdCenter);
		if(reward == "1Heart")
		{
			UserItemHandler.GetInstance ().Controller.AddHeart (1); 
			StandardEventWrapper.GetInstance ().MarketingAdsPresentComplete ("fyber");
		}
		setVisibleOfVideoButton();
		AnalyticsHelper.getInstance().ViewAdvertisement(openFrom);
	}


	private void CheckSceneStateMessage ()
	{
		// Drains messages addressed to this popup's scene state. A Close event closes the popup,
		// and the list is cleared afterwards so each message is handled only once.
		var MSG = SceneStateManager.GetMessageDataListFromDestination(SceneStateManager.SceneStateType.HeartRefillPopup);
		if (MSG != null && MSG.Count > 0) {
			Utils.LogWarning("HeartRefillPopup.CheckSceneStateMessage() MSG.Count: " + MSG.Count);
			foreach (var msg in MSG) {
				if (msg.EventType == (int)SnapScenesConfig.SceneEvent.Close) {
					Utils.LogWarning("HeartRefillPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					closePopup ();
				}
			}
			SceneStateManager.ClearMessageDataFromDestination(SceneStateManager.SceneStateType.HeartRefillPopup);
		}
	}
}
