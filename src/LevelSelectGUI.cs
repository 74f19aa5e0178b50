/*
 * Drives the level-select overlay: it lays out the top, left and right panels, shows the gold and
 * mail counts, runs the collapsible sidebar, and routes taps through ProcessInput, where the first
 * control that takes the ray ends the search. Start sets the static instance, plays the heart-bar
 * and panel entry sequences, subscribes to gold changes and then calls Initialize, which fills the
 * counts, closes the sidebar and builds the bundle and promotion icons. Those icons live in
 * numbered Package_N slots under LeftPanel, and their icon, countdown-text and last-second maps
 * are rebuilt together. Update re-lays the panels when asked, latches the more-apps button and
 * drains Google Play sign-in messages each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Analytics;


public class LevelSelectGUI : MonoBehaviour {
	const int TOTAL_LEFTSIDE_ICON = 4;
	public Transform TopPanel;
	public Transform RightPanel;
	public Transform LeftPanel;
	public Transform NormalHeartBar;
	public Transform ExtraHearBar;
	
	public List<Button2D> sideBarBtns;
	
	public Button2D BtnMail;
	public Button2D BtnOption;
	public Button2D BtnSound;
	public Button2D BtnMusic;
	public Button2D BtnTrophy;
	public Button2D BtnHow;
	public Button2D BtnDebug;
	public Button2D BtnShop;
	public Button2D BtnGold;
	public Button2D BtnMailToSupport;
	public Button2D BtnGPAchievement;
	public Button2D BtnGooglePlaySignout;
	
	public Button2DSwitch BtnFacebook;
	public HeartBar HeartBarUI;
	public HeartBarExtra HeartBarExtraUI;
	
	public TextCtrl TxtGoldCount;
	public TextCtrl TxtMessageCount;
	
	public Transform ShowGoldTutorialPerfab;
	
	public Transform MailDisplay;
	
	public bool IsOnTutorial = false;
	public bool IsWaitForHeartBarSequence = false;

	public Button2D ChartBoostMoreAppButton;
	
	public delegate void FinishShowDelayHeartBar();
	
	bool isGUIShowing = false;
	
	/// <summary>
	/// Static, so the last known mail count survives scene reloads and is shown at once while a
	/// fresh count is requested.
	/// </summary>
	static int mailCountCache = 0;

	FinishShowDelayHeartBar showHeartBarCallback;
	
	
	int lastBundleSecondTime = -1;
	/// <summary>
	/// Set when a bundle or promo icon is shown and cleared when the last icon of a kind is
	/// removed; UpdateTimeForIcon does nothing while it is false.
	/// </summary>
	bool isUpdateTimeForBundleIcon = false;

	/// <summary>
	/// Latch so the more-apps button is started and initialised once, and so its input is only
	/// checked after that.
	/// </summary>
	bool isAlreadyShowMoreApp = false;

	public Transform IconPackParent1;
	public Transform IconPackParent2;
	public Transform IconPackParent3;

	public Transform StarterBundleIcon;
	public Transform HeartBucketBundleIcon;	
	public Transform FirstTimeBuyBundleIcon;
	public Transform PromoPackageIcon;
	
	/// <summary>
	/// Bundle icons, their countdown texts and the seconds value last drawn, all keyed by bundle
	/// type; a value of -1 forces the next redraw.
	/// </summary>
	private Dictionary<BundleEventData.BundleType, Button2D> bundleIconMap;
	private Dictionary<BundleEventData.BundleType, TextCtrl> bundleTimeCountMap;
	private Dictionary<BundleEventData.BundleType, int> bundleLastTime;

	/// <summary>
	/// The same three maps for promotions, keyed by promotion name.
	/// </summary>
	private Dictionary<string, Button2D> promoIconMap;
	private Dictionary<string, TextCtrl> promoTimeCountMap;
	private Dictionary<string, int> promoLastTime;

	private bool showDebugButtons = false;

	/// <summary>
	/// Starts true so the ToggleOption call in Initialize flips it to false, leaving the sidebar
	/// closed on entry.
	/// </summary>
	private bool isSideBarShowing = true;
	
	void Start() {
		// Assigned first so that objects calling GetInstance during the setup calls below already
		// find this component.
		instance = this;

		UpdateLayout();
		showHeartBar();
		showGUI();
		
		SubscribeGoldChangedEvent();
		Initialize();
		
		// In non-debug builds the debug button is nulled so ProcessInput's null check skips it; in
		// debug builds it is appended after Initialize, so it sits last in the sidebar the next
		// time it opens.
		if(!UnityEngine.Debug.isDebugBuild){
			BtnDebug = null;
		}else{
			sideBarBtns.Add(BtnDebug);
		}
	}
	
	/// <summary>
	/// Pins each panel to a screen edge in units divided by Main.APP_SCALE: RightPanel to the
	/// top-right corner, TopPanel to top centre, LeftPanel to the top-left corner and the more-apps
	/// button to the bottom-right corner. Update runs it again whenever Main.doUpdateLayout is set.
	/// </summary>
	void UpdateLayout () {
		RightPanel.localPosition = new Vector3 (Screen.width / Main.APP_SCALE, Screen.height / Main.APP_SCALE, RightPanel.transform.localPosition.z);
		TopPanel.localPosition = new Vector3 (Screen.width / 2 / Main.APP_SCALE, Screen.height / Main.APP_SCALE, TopPanel.localPosition.z);
		LeftPanel.localPosition = new Vector3 (0f, Screen.height / Main.APP_SCALE, RightPanel.transform.localPosition.z);
		ChartBoostMoreAppButton.transform.localPosition = new Vector3 (Screen.width / Main.APP_SCALE, 0f, ChartBoostMoreAppButton.transform.localPosition.z);
	}
	
	/// <summary>
	/// Debug-only overlay drawn with immediate-mode GUI: a +/- toggle, then a column of test
	/// buttons while expanded.
	/// </summary>
	void OnGUI() {
		if (!UnityEngine.Debug.isDebugBuild) {
			return;
		}

		// Ratios scale a 480x800 portrait or 800x480 landscape reference and are divided as ints;
		// a 1600x960 landscape screen gives xRatio 2 and yRatio 2, so padding is 20 and rows are
		// 100 pixels apart.
		float xRatio = Screen.width < Screen.height ? Screen.width / 480 : Screen.width / 800;
		float yRatio = Screen.width < Screen.height ? Screen.height / 800 : Screen.height / 480;

		int padding = Mathf.RoundToInt (10 * xRatio);
		int distanceFromTop = Mathf.RoundToInt (100 * yRatio);
		int yInterval = Mathf.RoundToInt (50 * yRatio);
		int buttonWidth = Mathf.RoundToInt (120 * xRatio);
		int buttonHeight = Mathf.RoundToInt (40 * yRatio);

		// The toggle is square, using buttonHeight for both sides.
		if (GUI.Button (new Rect(padding, distanceFromTop, buttonHeight, buttonHeight), showDebugButtons ? "-" : "+")) {
			showDebugButtons = !showDebugButtons;
		}

		if (!showDebugButtons) {
			return;
		}
		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval, buttonWidth, buttonHeight), "open gold store")) {
			GoldStoreManager.Instance.OpenPopup ();
		}
		
		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 2, buttonWidth, buttonHeight), "use a heart")) {
			UserItemHandler.GetInstance ().Controller.UseHeart(1);
		}
		
		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 3, buttonWidth, buttonHeight), "close")) {
			showDebugButtons = false;
		}

		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 4, buttonWidth, buttonHeight), "ResetVideoAds")) {
			VideoAdsController.GetInstance ().ResetAllAdsStatus ();
		}
		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 5, buttonWidth, buttonHeight), "Reduce5Heart")) {
			UserItemHandler.GetInstance ().Controller.UseHeart(5);
		}
		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 6, buttonWidth, buttonHeight), "Reduce8Heart")) {
			UserItemHandler.GetInstance ().Controller.UseHeart(8);
		}
		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 7, buttonWidth, buttonHeight), "PrintDeveiceID")) {
			UnityEngine.Debug.LogWarning("Unity DeviceID: " + SystemInfo.deviceUniqueIdentifier);
		}

		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 8, buttonWidth, buttonHeight), "Swrve Event")) {
			// Sends one test event carrying six parameters and one with no payload.
			Dictionary<string, string> testPayLoad = new Dictionary<string, string>();
			testPayLoad.Add("Para1","1");
			testPayLoad.Add("Para2","2");
			testPayLoad.Add("Para3","3");
			testPayLoad.Add("Para4","4");
			testPayLoad.Add("Para5","5");
			testPayLoad.Add("Para6","6");

			SwrvePluginHelper.GetInstance().SendEventWithPayload("Swrve_TestEvent",testPayLoad);
			SwrvePluginHelper.GetInstance().SendEvent("Swrve_TestEvent_NoPayLoad");
		}

		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 9, buttonWidth, buttonHeight), "Ads ID")) {
			UnityEngine.Debug.LogWarning("Unity ADs ID: " + UniqueIdentifiers.Inst.GetAdvertisingID());
		}

		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 10, buttonWidth, buttonHeight), "PrintBackendID")) {
			UnityEngine.Debug.LogWarning("Backend ID: " + CYROTO.BackendHandler.GetUserID());
		}

		if (GUI.Button (new Rect(padding, distanceFromTop + yInterval * 11, buttonWidth, buttonHeight), "ClearAchievment Data in Device")) {
			AchievementManager.ResetAchievementStatusForDebug();
		}
	}
	
	void Update () {
		if (Main.doUpdateLayout) {
			UpdateLayout ();	
		}
		ShowChartBoostMoreAppButton ();
		checkPlayServiceMessage ();
	}

	/// <summary>
	/// Polled every frame; once the cache flag reports ready, the button is started and initialised
	/// a single time, and isAlreadyShowMoreApp then also enables its input check in ProcessInput.
	/// </summary>
	public void ShowChartBoostMoreAppButton () {
		if (TALRORAChartBoostController.IsCachMoreAppReady && !isAlreadyShowMoreApp) {
			ChartBoostMoreAppButton.Start ();
			ChartBoostMoreAppButton.Initialize ();
			isAlreadyShowMoreApp = true;
		}
	}
	
	/// <summary>
	/// Public and also run from Start; each call re-closes the sidebar if it is open, rebuilds the
	/// bundle and promo icons and appends the sign-out button to sideBarBtns.
	/// </summary>
	public void Initialize() {
		updateGold();

		// When logged in, the cached count is shown straight away and replaced when the message
		// request calls setupMessage; logged out shows zero, which hides the mail badge.
		if( CYROTO.IsLoggedIn ) {
			setupMailCount(mailCountCache);
			CYROTO.RequestCenter.GetMessage(setupMessage);
		} else {
			setupMailCount(0);
		}

		
		// default closed sidebar
		if (isSideBarShowing == true) {
			ToggleOption();
		}
		
		UpdateMaxHeartNumber();
		UpdateSwitchHeartBar();
		setupBundleAndPromotionIcon ();

		// The booster check runs 0.3 seconds later through the stopBasket coroutine.
		StartCoroutine(stopBasket());
		StandardEventWrapper.GetInstance().SetFurthestLevel();
		// initial google play button
		BtnGPAchievement.gameObject.SetActive (true);
		// Added after the buttons set in the inspector, so it is stacked below them when the
		// sidebar opens.
		sideBarBtns.Add (BtnGooglePlaySignout);
		Sprite tempSpriteInPlay = null;
		// The sign-in state picks the achievement icon sprite and whether the sign-out button is
		// visible; checkPlayServiceMessage later updates both when sign-in or sign-out messages
		// arrive.
		if (GooglePlayServiceManager.IsSignIn ()) {
			UnityEngine.Debug.LogWarning("LevelSelectGUI:Initialize GooglePlay is SignIN");	
			tempSpriteInPlay = SpriteManager.GetSpriteByKey("AchievementShow",SpriteManager.Category.Generic);
			BtnGooglePlaySignout.gameObject.SetActive (true);
		} else {
			tempSpriteInPlay = SpriteManager.GetSpriteByKey("AchievementLogin",SpriteManager.Category.Generic);
			UnityEngine.Debug.LogWarning("LevelSelectGUI:Initialize GooglePlay is SignIN");
			BtnGooglePlaySignout.gameObject.SetActive (false);
		}

		SpriteRenderer spriteGPRenderer = BtnGPAchievement.transform.FindChild ("Anim/Sprite/icon").GetComponent<SpriteRenderer> ();
		spriteGPRenderer.sprite = tempSpriteInPlay;
	}

	void setupMessage(List<NorneRel.Request.RequestData> requestList) {
		// Callback for GetMessage; the badge shows the number of returned requests, capped at 99
		// by setupMailCount.
		setupMailCount(requestList.Count);
	}

	IEnumerator stopBasket (){

		yield return new WaitForSeconds(0.3f);
		StopShopButtonAnimation(isAllBoosterPurchase());
	}

	/// <summary>
	/// Casts BtnShop to Button2DMultiIdle, so the assigned shop button must be that subclass or the
	/// cast throws InvalidCastException.
	/// </summary>
	public void StopShopButtonAnimation(bool shouldStop){
		UnityEngine.Debug.LogWarning("LevelSelectGUI:StopShopButtonAnimation shouldStop: "+shouldStop);
		((Button2DMultiIdle)BtnShop).SetPlayStopIdle(shouldStop);
	}

	/// <summary>
	/// True only when every permanent booster the shop offers is among the player's owned boosters;
	/// an empty shop list yields true. Each BoosterTypeDef is mapped to its saved key through
	/// BoosterData.PermanentBoosterDict before the lookup.
	/// </summary>
	private bool isAllBoosterPurchase(){
		bool isAllCoinBoosterPurchase = true;
		List<string> CurrentOwnBoosters = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();
		List<BoosterTypeDef> fullShopBoosters = BoosterManager.inst.GetAvaliableBoosterByType(BoosterUsageTypeDef.PermanantBooster);

		foreach (BoosterTypeDef eachBooster in fullShopBoosters) {
			bool isBoosterPurchased = CurrentOwnBoosters.Contains(BoosterData.PermanentBoosterDict[eachBooster]);
			
			if(!isBoosterPurchased){
				isAllCoinBoosterPurchase = false;
			}
			
		}
		return isAllCoinBoosterPurchase;
	}
	
	/// <summary>
	/// Paired with UnsubscribeGoldChangedEvent: OnDestroy removes the handler, and the login flow
	/// removes it while logging in and adds it back in the login callback.
	/// </summary>
	public void SubscribeGoldChangedEvent() {
		CYROTO.GoldStore.OnGoldChanged += this.onCurrencyBalanceChanged;
	}
	
	public void UnsubscribeGoldChangedEvent() {
		CYROTO.GoldStore.OnGoldChanged -= this.onCurrencyBalanceChanged;
	}
	
	void OnDestroy() {
		UnsubscribeGoldChangedEvent();
	}
	
	/// <summary>
	/// Sends one input ray through the controls in a fixed order and returns true when one takes
	/// it; the first match wins, so reordering changes which control gets overlapping taps. While
	/// the more-apps overlay is open all input is swallowed, and during login nothing here takes
	/// it.
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		if(LevelSelect.GetInstance() != null && LevelSelect.GetInstance ().IsChartBoostMoreAppShow) {
			return true;
		}
		
		if(LoginHelper.GetInstance().IsLoggingIn()) {
			return false;
		}
		
		if (BtnOption != null && BtnOption.ProcessInput(pressed, hold, released, ray)) {
			ToggleOption();
			return true;
		}
		
		// Logged-in players open the message center, whose callback updates the badge count;
		// others get the login prompt with "MessageCenter" as its parameter.
		if (BtnMail != null && BtnMail.ProcessInput(pressed, hold, released, ray)) {
			if(CYROTO.IsLoggedIn){
				PopupInSceneManager.inst.SpawnPopup(PopupType.MessageCenterPopup, string.Empty,messageCenterCallback);
			}else{
				PopupInSceneManager.inst.SpawnPopup(PopupType.FirstFacebookPromptPopup,"MessageCenter",null);
			}
			return true;
		}
		
		if (BtnDebug != null && BtnDebug.ProcessInput(pressed, hold, released, ray)) {
			PopupInSceneManager.inst.SpawnPopup(PopupType.DebugPopup, string.Empty,null);
			return true;
		}
		
		// Sound, music and trophy buttons do their own work inside ProcessInput; here they only
		// take the tap.
		if (BtnSound != null && BtnSound.ProcessInput(pressed, hold, released, ray)) {
			return true;
		}
		
		if (BtnMusic != null && BtnMusic.ProcessInput(pressed, hold, released, ray)) {
			return true;
		}
		
		if (BtnTrophy != null && BtnTrophy.ProcessInput(pressed, hold, released, ray)) {
			return true;
		}
		
		if (BtnHow != null && BtnHow.ProcessInput(pressed, hold, released, ray)) {
			PopupInSceneManager.inst.SpawnPopup(PopupType.HowToPlayPopup,string.Empty,null);
			return true;
		}

		if (BtnShop != null && BtnShop.ProcessInput(pressed, hold, released, ray)) {
			AnalyticsHelper.getInstance().ViewScreen(ScreenType.PermaShopScreen,ScreenType.MapScreen);
			PopupInSceneManager.inst.SpawnPopup(PopupType.ShopPopup, this.name,null);
			return true;
		}

		// If the gold market is inactive the tap falls through to the later checks. A listener is
		// added on each open and removed by onPurchaseSuccessCallback when gold is added.
		if (BtnGold != null && BtnGold.ProcessInput(pressed, hold, released, ray)) {
			if(CYROTO.GoldStore.IsGoldMarketActive){
				AnalyticsHelper.getInstance().ViewScreen(ScreenType.GoldScreen,ScreenType.MapScreen);
				GoldStoreManager.Instance.OnGoldAdded.AddListener(new UnityEngine.Events.UnityAction<string,int>(onPurchaseSuccessCallback));
				PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup, string.Empty, null);
				return true;	
			}
		}
		
		// Logged in, the switch opens the logout popup; otherwise the gold handler is detached
		// during login and reattached in the callback whatever the result, and a successful login
		// tears down and rebuilds the bundle and promo icons.
		if (BtnFacebook != null && BtnFacebook.ProcessInput(pressed, hold, released, ray)) {
			if(CYROTO.IsLoggedIn){
				PopupInSceneManager.inst.SpawnPopup(PopupType.LogoutPopup,string.Empty,null);
				BoosterManager.inst.ClearCurrentStarGameBoosterStatueToList();
			}else{
				UnsubscribeGoldChangedEvent();
				LoginHelper.GetInstance().Login((bool success) => {
					SubscribeGoldChangedEvent();
					if(success) {
						StandardEventWrapper.GetInstance().LoginEvent();
						hideAllBundleAndPromoIcon(false);
						setupBundleAndPromotionIcon();
					}
				});
			}
			return true;
		}
		
		if (HeartBarUI != null && HeartBarUI.ProcessInput(pressed, hold, released, ray)) {
			return true;
		}

		if (HeartBarExtraUI != null && HeartBarExtraUI.ProcessInput(pressed, hold, released, ray)) {
			return true;
		}

		if (BtnMailToSupport != null && BtnMailToSupport.ProcessInput(pressed, hold, released, ray)) {
			// The support address is URL-escaped and any plus sign left is replaced with %2B
			// before it is passed to SendFeedbackViaEmail.
			string email = "support+TALRORA@studio.example";
			email = WWW.EscapeURL(email).Replace("+","%2B");
			CYROTO.SendFeedbackViaEmail(email, "Feedback");
			return true;
		}

		// Signed in, this shows achievements, otherwise it calls Init; neither Google Play button
		// returns, so after a tap the search continues to the icons below.
		if (BtnGPAchievement != null && BtnGPAchievement.ProcessInput(pressed, hold, released, ray)) {
			if(GooglePlayServiceManager.IsSignIn()){
				GooglePlayServiceManager.ShowAchievement();
			}else{
				GooglePlayServiceManager.Init();
			}
		}

		if (BtnGooglePlaySignout != null && BtnGooglePlaySignout.ProcessInput(pressed, hold, released, ray)) {
			if(GooglePlayServiceManager.IsSignIn()){
				GooglePlayServiceManager.SignOut();
			}
		}

		// A tapped bundle icon opens the popup named by its saved bundle data, passing the bundle
		// type as text; a missing record still takes the tap.
		foreach (BundleEventData.BundleType _typeKey in bundleIconMap.Keys) {
			if (bundleIconMap[_typeKey] != null && bundleIconMap[_typeKey].ProcessInput(pressed, hold, released, ray)) {
				UnityEngine.Debug.LogWarning("BundleType Press: "+bundleIconMap[_typeKey].name);
				BundleEventData tempData = BundlePackagemanager.GetExistBundleFromType(_typeKey);
				if(tempData == null){
					return true;
				}
				PopupInSceneManager.inst.SpawnPopup(tempData.PopupName, tempData.BundlePackageType.ToString(),null);
				return true;
			}
		}

		// Promo icons spawn the promotion's popup and hand it the data through
		// AdsPromotionPopup.SetupPromoData, so that popup prefab must carry the component.
		foreach (string _promoKey in promoIconMap.Keys) {
			if (promoIconMap[_promoKey] != null && promoIconMap[_promoKey].ProcessInput(pressed, hold, released, ray)) {
				PromopackageData tempData = AdsPromoManager.GetInstance().GetExistPromotionDataFromType(_promoKey);
				if(tempData == null){
					return true;
				}
				AdsPromotionPopup _handle = PopupInSceneManager.inst.SpawnPopup( tempData.PopupType, string.Empty,null).transform.GetComponent<AdsPromotionPopup>();
				_handle.SetupPromoData(tempData);
				return true;
			}
		}

		// Checked only once the button has been latched on; opening it sets the LevelSelect flag
		// that makes the first check above swallow input until moreAppCloseCallBack clears it.
		if (ChartBoostMoreAppButton != null && TALRORAChartBoostController.GetInstance () != null && isAlreadyShowMoreApp) {
			if(ChartBoostMoreAppButton.ProcessInput(pressed, hold, released, ray)) {
				if(LevelSelect.GetInstance() != null){
					LevelSelect.GetInstance().IsChartBoostMoreAppShow = true;
				}
				setEnableForAllRightPanelButton(false);
				TALRORAChartBoostController.GetInstance ().SetupCloseMoreAppCallBack (moreAppCloseCallBack);
				TALRORAChartBoostController.GetInstance ().ShowMoreApp ();
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Only logs the requested state.
	/// </summary>
	private void setEnableForAllRightPanelButton(bool enable){
		UnityEngine.Debug.LogWarning("LevelSelectGUI:setEnableForAllRightPanelButton :"+enable);
	
	}

	private void moreAppCloseCallBack(ChartboostSDK.CBLocation location){
		if(LevelSelect.GetInstance() != null){
			LevelSelect.GetInstance().IsChartBoostMoreAppShow = false;
		}
		UnityEngine.Debug.LogWarning("LevelSelectGUI:moreAppCloseCallBack");
		setEnableForAllRightPanelButton(true);
	}

	/// <summary>
	/// Narrower entry that lets only the two heart bars take input.
	/// </summary>
	public bool ProcessInputForHeartBar(bool pressed, bool hold, bool released, Ray ray) {
		if (HeartBarUI != null && HeartBarUI.ProcessInput(pressed, hold, released, ray)) {
			return true;
		}
		
		if (HeartBarExtraUI != null && HeartBarExtraUI.ProcessInput(pressed, hold, released, ray)) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Showing activates TopPanel and either hands RightPanel to the sequence manager or activates
	/// it directly; hiding only clears isGUIShowing, so a later show runs this again.
	/// </summary>
	public void SetShowGUI(bool show) {
		if(show) {
			if(!isGUIShowing) {
				isGUIShowing = true;
				TopPanel.gameObject.SetActive(true);

				if(SequenceManager.IsAssetShouldPlayFromSequenceEvent(RightPanel.transform,"LevelSelectGUI",UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId())){
					SequenceManager.SetDisplayForAsset(RightPanel.transform,"LevelSelectGUI",UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
				}else{
					RightPanel.gameObject.SetActive(true);
				}
			}
		} else {
			if(isGUIShowing) {
				isGUIShowing = false;
			}
		}
	}
	
	static LevelSelectGUI instance = null;
	
	public static LevelSelectGUI GetInstance() {
		return instance;	
	}
	
	/// <summary>
	/// Display only: shows the store balance plus amount without changing it; ClearFakeGold puts
	/// the real balance back.
	/// </summary>
	public void AddFakeGold(int amount) {
		TxtGoldCount.Text = (CYROTO.GoldStore.GetGoldLeft () + amount).ToString ();
	}
	
	public void ClearFakeGold() {
		TxtGoldCount.Text = CYROTO.GoldStore.GetGoldLeft().ToString();
	}
	
	/// <summary>
	/// IsOnTutorial stays true across a one-second wait, then the chapter gate popup is spawned and
	/// the flag cleared.
	/// </summary>
	public void StartShowGoldTutorial() {
		StartCoroutine( startShowGold() );	
	}
	
	public void UpdateMaxHeartNumber() {
		HeartBarUI.UpdateMaxHeartNumber();
		HeartBarExtraUI.UpdateMaxHeartNumber();
	}
	
	/// <summary>
	/// Exactly one heart bar is active: the extra bar when the PlusMaxHeart permanent booster is
	/// owned, otherwise the normal bar.
	/// </summary>
	public void UpdateSwitchHeartBar() {
		List<string> CurrentOwnBoosters = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();
		
		bool showExtraHeartBar = CurrentOwnBoosters.Contains(BoosterData.PermanentBoosterDict[BoosterTypeDef.PlusMaxHeart]);
		if(showExtraHeartBar) {
			ExtraHearBar.gameObject.SetActive(true);
			NormalHeartBar.gameObject.SetActive(false);
		} else {
			ExtraHearBar.gameObject.SetActive(false);
			NormalHeartBar.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Redraws each countdown as HH:MM:SS only when the Seconds part differs from the last drawn
	/// value, so the text changes at most once per second.
	/// </summary>
	public void UpdateTimeForIcon() {
		if( isUpdateTimeForBundleIcon && bundleTimeCountMap != null && bundleLastTime != null) {

			foreach (BundleEventData.BundleType _type in bundleTimeCountMap.Keys) {
				if (bundleTimeCountMap.ContainsKey(_type) && bundleLastTime.ContainsKey(_type)) {
					TimeSpan _tempDiffTimeSpan= BundlePackagemanager.GetTimeDifferentFromStartTime(_type);
					// Example: a span of 1 h 5 m 9 s draws "01:05:09" and stores 9. At exactly
					// zero the first branch draws "00:00:00"; on the next call the stored 0
					// matches, so the else-if asks the manager to update the expired status, and a
					// negative span goes there directly.
					if (bundleLastTime[_type] != _tempDiffTimeSpan.Seconds && _tempDiffTimeSpan.TotalSeconds >= 0) {
						if(bundleTimeCountMap[_type] != null){
							bundleTimeCountMap[_type].Text = _tempDiffTimeSpan.Hours.ToString ("D2") + ":" + _tempDiffTimeSpan.Minutes.ToString("D2") + ":" + _tempDiffTimeSpan.Seconds.ToString("D2");
						}
						bundleLastTime[_type] = _tempDiffTimeSpan.Seconds;
					} else if (_tempDiffTimeSpan.TotalSeconds <= 0) {
						BundlePackagemanager.CheckTimeAndUpdateStatus(_type,false);
					}
				}
			}

			// The same countdown logic for promotions, keyed by name.
			foreach (string _promoKey in promoTimeCountMap.Keys) {
				if (promoTimeCountMap.ContainsKey(_promoKey) && promoLastTime.ContainsKey(_promoKey)) {
					TimeSpan _tempDiffTimeSpan= AdsPromoManager.GetInstance().GetTimeDifferentFromStartTime(_promoKey);
					if (promoLastTime[_promoKey] != _tempDiffTimeSpan.Seconds && _tempDiffTimeSpan.TotalSeconds >= 0) {

						if(promoTimeCountMap[_promoKey] != null){
							promoTimeCountMap[_promoKey].Text = _tempDiffTimeSpan.Hours.ToString ("D2") + ":" + _tempDiffTimeSpan.Minutes.ToString("D2") + ":" + _tempDiffTimeSpan.Seconds.ToString("D2");
						}
						promoLastTime[_promoKey] = _tempDiffTimeSpan.Seconds;
					} else if (_tempDiffTimeSpan.TotalSeconds <= 0) {
						AdsPromoManager.GetInstance().CheckTimeAndUpdateStatus(_promoKey,false);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the StarterBundleIcon transform field is deactivated here.
	/// </summary>
	public void HideBundleIconDuringAdventureSceneSequence () {
		if( isUpdateTimeForBundleIcon ) {
			StarterBundleIcon.transform.gameObject.SetActive(false);
		}
	}
	
	void selectHaloweenIconAnimation() {
		
	}
	
	IEnumerator startShowGold() {
		IsOnTutorial = true;
		yield return new WaitForSeconds(1);
		PopupInSceneManager.inst.SpawnPopup(PopupType.ChapterGatePopup,"10001",null);

		IsOnTutorial = false;
	}
	
	/// <summary>
	/// Subscribed to GoldStore.OnGoldChanged; reads the balance again rather than using goldLeft.
	/// </summary>
	void onCurrencyBalanceChanged(int goldLeft) {
		updateGold();
	}
	
	void updateGold() {
		// The NullReferenceException is caught and logged when the handler fires on a destroyed
		// GUI.
		try{
			TxtGoldCount.Text = CYROTO.GoldStore.GetGoldLeft().ToString();
		}catch(NullReferenceException){
			UnityEngine.Debug.Log("Trying to access deleted Level Select GUI");
		}
	}
	
	/// <summary>
	/// Ignores null or empty strings; anything else goes through int.Parse, so non-numeric text
	/// throws FormatException.
	/// </summary>
	void messageCenterCallback(string countString) {
		if(!string.IsNullOrEmpty(countString)) {
			setupMailCount(int.Parse(countString));
		}
	}
	
	/// <summary>
	/// The badge is shown for any positive count before the cap is applied; counts above 99 display
	/// and cache as 99, so 150 shows "99".
	/// </summary>
	void setupMailCount(int count) {
		MailDisplay.gameObject.SetActive(count > 0);
		
		if(count > 99) {
			count = 99;
		}
		TxtMessageCount.Text = count.ToString();
		mailCountCache = count;
	}
	
	/// <summary>
	/// Flips the sidebar. Opening staggers each button's show by 0.1 s in list order and enables
	/// colliders; closing hides in reverse order, so with four buttons the delays are 0.3, 0.2, 0.1
	/// and 0 from first to last. Both branches restack the buttons 80 units apart below BtnOption,
	/// the first at 80.
	/// </summary>
	void ToggleOption() {
		isSideBarShowing = !isSideBarShowing;
		
		if(isSideBarShowing) {
			// The login switch is on while logged out.
			BtnFacebook.IsOn = CYROTO.IsLoggedIn ? false : true;
			
			for(int i=0; i < sideBarBtns.Count; i++) {
				sideBarBtns[i].SetShow(true, i * 0.1f);
				sideBarBtns[i].GetComponent<BoxCollider2D>().enabled = true;
				sideBarBtns[i].transform.localPosition = new Vector3(sideBarBtns[i].transform.localPosition.x, BtnOption.transform.localPosition.y - (80 * (i+1)), sideBarBtns[i].transform.localPosition.z);
			}
		} else {
			for(int i=0; i < sideBarBtns.Count; i++) {
				sideBarBtns[i].SetShow(false, (sideBarBtns.Count - i - 1) * 0.1f);
				sideBarBtns[i].GetComponent<BoxCollider2D>().enabled = false;
				sideBarBtns[i].transform.localPosition = new Vector3(sideBarBtns[i].transform.localPosition.x, BtnOption.transform.localPosition.y - (80 * (i+1)), sideBarBtns[i].transform.localPosition.z);
			}
		}
	}
	
	public void HeartBarShowCallBack() {
	}
	
	/// <summary>
	/// Returns false unless showHeartBar deferred the top bar; otherwise starts the 1.3-second
	/// delayed show once and clears the flag so later calls do nothing.
	/// </summary>
	public bool ShowHeartBarWithDelay() {
		if(IsWaitForHeartBarSequence == false) {
			return false;
		} else {
			StartCoroutine(startShowHeartbarWithDelay());
			IsWaitForHeartBarSequence = false;
			return true;
		}
	}
	
	IEnumerator startShowHeartbarWithDelay() {
		yield return new WaitForSeconds(1.3f);
		if(SequenceManager.IsAssetShouldPlayFromSequenceEvent(TopPanel.transform,"LevelSelectGUI",UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId())){
			SequenceManager.SetDisplayForAsset(TopPanel.transform,"LevelSelectGUI",UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
		}
	}
    /// <summary>
    /// Three outcomes for the top bar: if a sequence event applies and the asset should not display
    /// yet, it goes to the sequence manager; if it should display, it is force-hidden and
    /// IsWaitForHeartBarSequence is set for ShowHeartBarWithDelay; with no event, the Anim child is
    /// moved up 400 units and BARtop-In plays.
    /// </summary>
    private void showHeartBar()
    {
		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(TopPanel.transform, "LevelSelectGUI", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
		{
			if (!SequenceManager.IsAssetShouldDisplay(TopPanel.transform, "LevelSelectGUI", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
			{
				SequenceManager.SetDisplayForAsset(TopPanel.transform, "LevelSelectGUI", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
			}
			else
			{
				SequenceManager.ForceHideAsset(TopPanel.transform, "LevelSelectGUI", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
				IsWaitForHeartBarSequence = true;
			}
		}
		else
		{
			IsWaitForHeartBarSequence = false;

			TopPanel.FindChild("Anim").Translate(new Vector3(0f, 400f, 0f));
			TopPanel.FindChild("Anim").GetComponent<Animation>().Play("BARtop-In");
		}
    }
    /// <summary>
    /// Each side panel goes to the sequence manager only if a sequence event applies for the last
    /// unlocked node; otherwise it is left as it is.
    /// </summary>
    private void showGUI()
    {
		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(RightPanel.transform, "LevelSelectGUI", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
		{
			SequenceManager.SetDisplayForAsset(RightPanel.transform, "LevelSelectGUI", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
		}
		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(LeftPanel.transform, "LevelSelectGUI", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId()))
		{
			SequenceManager.SetDisplayForAsset(LeftPanel.transform, "LevelSelectGUI", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
		}
    }

	/// <summary>
	/// Polled each frame from Update for messages addressed to destination 5. Event type 6 switches
	/// the achievement icon to its show sprite and reveals sign-out, 8 switches back and hides
	/// sign-out, and other types are ignored.
	/// </summary>
	private void checkPlayServiceMessage(){
		List<MessageData> GPPlayMessageDataList = GooglePlayServiceManager.GetMessageDataListFromDestination(5);
		
		if (GPPlayMessageDataList == null || GPPlayMessageDataList.Count <= 0) {
			return;
		}
		UnityEngine.Debug.LogWarning("LevelSelectGUI:checkPlayServiceMessage Have GooglePlayService Message");
		if(SceneManager.inst.state == SceneManager.ScenceState.Normal){
			foreach (MessageData _data in GPPlayMessageDataList) {
				
				if(_data.EventType == 6){
					UnityEngine.Debug.LogWarning("LevelSelectGUI:checkPlayServiceMessage Have GooglePlayService Message: Login Success");
					Sprite tempSpriteInPlay = SpriteManager.GetSpriteByKey("AchievementShow",SpriteManager.Category.Generic);
					SpriteRenderer spriteGPRenderer = BtnGPAchievement.transform.FindChild ("Anim/Sprite/icon").GetComponent<SpriteRenderer> ();
					spriteGPRenderer.sprite = tempSpriteInPlay;
					BtnGooglePlaySignout.gameObject.SetActive (true);
					continue;			
				}
				if(_data.EventType == 8){
					UnityEngine.Debug.LogWarning("LevelSelectGUI:checkPlayServiceMessage Have GooglePlayService Message: Logout Success");
					Sprite tempSpriteInPlay = SpriteManager.GetSpriteByKey("AchievementLogin",SpriteManager.Category.Generic);
					SpriteRenderer spriteGPRenderer = BtnGPAchievement.transform.FindChild ("Anim/Sprite/icon").GetComponent<SpriteRenderer> ();
					spriteGPRenderer.sprite = tempSpriteInPlay;
					BtnGooglePlaySignout.gameObject.SetActive (false);
					continue;
				}
			}
		}
		// The queue is cleared even when the scene state was not Normal, so messages that arrive
		// then are dropped unhandled.
		GooglePlayServiceManager.ClearMessageDataFromDestination(5);
	}

	#region Bundle and AdsPromotion
	/// <summary>
	/// Replaces all three bundle maps, then fills LeftPanel slots Package_1, Package_2 and so on in
	/// saved order, and promotions continue from the next slot number; any child already in a
	/// bundle slot is destroyed first.
	/// </summary>
	private void setupBundleAndPromotionIcon() {
		bundleIconMap = new Dictionary<BundleEventData.BundleType, Button2D>();
		bundleTimeCountMap = new Dictionary<BundleEventData.BundleType, TextCtrl>();
		bundleLastTime = new Dictionary<BundleEventData.BundleType, int>();
		List<BundleEventData.BundleType> _tempExistBundleList = BundlePackagemanager.GetAllAvaliableBundleInSaveData();
		int indexOfIcon = 1;
		foreach (BundleEventData.BundleType _type in _tempExistBundleList) {
			// A duplicate type still uses up a slot number, leaving that slot unfilled.
			if (bundleIconMap.ContainsKey(_type)) {
				indexOfIcon = indexOfIcon + 1;
				continue;
			}

			Vector3 StarterBundleIconPos = new Vector3(0.0f, 0.0f, 0.0f);
			
			// Types with no prefab return null; the slot's old child is still destroyed and the
			// index still advances.
			Transform _tempTransform = initialBundleIcon(_type);
			string indexName = "Anim/Package_"+indexOfIcon.ToString();
			Transform bundleParent = LeftPanel.FindChild(indexName);

			if(bundleParent != null && bundleParent.childCount>0){
				Transform existingChild = bundleParent.GetChild(0);
				if(existingChild!= null){
					Destroy(existingChild.gameObject);
				}
			}

			if ( bundleParent != null && _tempTransform != null) {
				// Setting Transform.parent keeps the world position, so localPosition and
				// localScale are reset afterwards.
				_tempTransform.parent = bundleParent;
				_tempTransform.localPosition = new Vector3(StarterBundleIconPos.x, StarterBundleIconPos.y, StarterBundleIconPos.z);
				_tempTransform.localScale = Vector3.one;
				Button2D _tempbtn = _tempTransform.GetComponent<Button2D>();
				// Registered in bundleIconMap before ShowBundleIcon, which returns early for types
				// it does not hold.
				bundleIconMap.Add(_type, _tempbtn);
				ShowBundleIcon(_type, true);
					
				TextCtrl _tempTextCtrl = _tempTransform.GetComponentInChildren<TextCtrl>();
				bundleTimeCountMap.Add(_type, _tempTextCtrl);
				bundleLastTime.Add(_type, -1);
			}
			indexOfIcon = indexOfIcon + 1;
		}

		setupPromotionIcon (indexOfIcon);
	}

	/// <summary>
	/// Promotions start at the slot after the last bundle; duplicate names are skipped without
	/// using a slot, and an existing child in a promo slot is not destroyed first.
	/// </summary>
	private void setupPromotionIcon(int indexOfIcon) {
		promoIconMap = new Dictionary<string, Button2D>();
		promoLastTime = new Dictionary<string, int>();
		promoTimeCountMap = new Dictionary<string, TextCtrl>();

		List<PromoPackageStatusData> _tempExistPromoDataList = AdsPromoManager.GetInstance().GetAllAvaliableBundleInSaveData ();
		foreach (PromoPackageStatusData _promoStatus in _tempExistPromoDataList) {
			if (promoIconMap.ContainsKey(_promoStatus.PromotionName)) {
				continue;
			}
			
			Vector3 tempPromoIconPos = new Vector3(0.0f, 0.0f, 0.0f);
			PromopackageData _promoData = AdsPromoManager.GetInstance().GetExistPromotionDataFromType(_promoStatus.PromotionName);
			// The icon sprite comes from the promotion data's IconType key.
			Transform _tempTransform = initialPromoIcon(_promoData.IconType);
			
			Transform promoParent = LeftPanel.FindChild("Anim/Package_"+indexOfIcon.ToString());
			if ( promoParent != null && _tempTransform != null) {
				_tempTransform.parent = promoParent;
				_tempTransform.localPosition = new Vector3(tempPromoIconPos.x, tempPromoIconPos.y, tempPromoIconPos.z);
				_tempTransform.localScale = Vector3.one;
				Button2D _tempbtn = _tempTransform.GetComponent<Button2D>();
				promoIconMap.Add(_promoStatus.PromotionName, _tempbtn);
				ShowPromoIcon(_promoStatus.PromotionName, true);
				
				TextCtrl _tempTextCtrl = _tempTransform.GetComponentInChildren<TextCtrl>();
				promoTimeCountMap.Add(_promoStatus.PromotionName, _tempTextCtrl);
				promoLastTime.Add(_promoStatus.PromotionName, -1);
			}
			indexOfIcon = indexOfIcon + 1;
		}
	}

	/// <summary>
	/// Showing reactivates and initialises the icon and turns on countdown updates. Hiding removes
	/// the type from the icon and text maps, destroys its object and resets its last-second value,
	/// then hideAllBundleAndPromoIcon tears down every icon and rebuilds from save data, closing
	/// the gap in the slot order.
	/// </summary>
	public void ShowBundleIcon(BundleEventData.BundleType type, bool isShow=true) {
		if(!bundleIconMap.ContainsKey(type)){
			return;
		}
		bool needHideAllIconAgain = false;
		Button2D _bundleIcon = bundleIconMap[type];
		if (isShow) {
			_bundleIcon.transform.gameObject.SetActive(true);
			_bundleIcon.Initialize ();
			_bundleIcon.EnableButton(true);
			_bundleIcon.SetShow (true, 0);
			isUpdateTimeForBundleIcon = true;
		} else {
			_bundleIcon.SetShow(false , 0);
			_bundleIcon.EnableButton(false);
			bundleIconMap.Remove(type);
			bundleTimeCountMap.Remove(type);
			Destroy(_bundleIcon.gameObject);
			bundleLastTime[type] = -1;
			if(bundleIconMap.Count == 0) {
				isUpdateTimeForBundleIcon = false;
			}
			needHideAllIconAgain = true;
		}
		if (needHideAllIconAgain) {
			hideAllBundleAndPromoIcon(true);
		}
	}

	/// <summary>
	/// The same show and hide flow as ShowBundleIcon, for a promotion keyed by name.
	/// </summary>
	public void ShowPromoIcon(string promoName, bool isShow) {
		if(!promoIconMap.ContainsKey(promoName)){
			return;
		}
		bool needHideAllIconAgain = false;
		Button2D _promoIcon = promoIconMap[promoName];
		if (isShow) {
			_promoIcon.transform.gameObject.SetActive(true);
			_promoIcon.Initialize ();
			_promoIcon.EnableButton(true);
			_promoIcon.SetShow (true, 0);
			isUpdateTimeForBundleIcon = true;
		} else {
			_promoIcon.SetShow(false , 0);
			_promoIcon.EnableButton(false);
			promoIconMap.Remove(promoName);
			promoTimeCountMap.Remove(promoName);
			Destroy(_promoIcon.gameObject);
			promoLastTime[promoName] = -1;
			if(promoIconMap.Count == 0) {
				isUpdateTimeForBundleIcon = false;
			}
			needHideAllIconAgain = true;
		}
		if (needHideAllIconAgain) {
			hideAllBundleAndPromoIcon(true);
		}
	}

	/// <summary>
	/// Destroys every bundle and promo icon object and drops their countdown texts; the icon maps
	/// themselves are replaced only when setupBundleAndPromotionIcon runs.
	/// </summary>
	private void hideAllBundleAndPromoIcon(bool setupNewBundle = true){
		
		foreach (BundleEventData.BundleType _type in bundleIconMap.Keys) {
			Button2D _bundleIcon = bundleIconMap[_type];
			_bundleIcon.SetShow(false , 0);
			_bundleIcon.EnableButton(false);
			Destroy(_bundleIcon.gameObject);
			bundleTimeCountMap.Remove(_type);
			bundleLastTime[_type] = -1;
		}

		foreach (string _promoName in promoIconMap.Keys) {
			Button2D _promoIcon = promoIconMap[_promoName];
			_promoIcon.SetShow(false , 0);
			_promoIcon.EnableButton(false);
			Destroy(_promoIcon.gameObject);
			promoTimeCountMap.Remove(_promoName);
			promoLastTime[_promoName] = -1;
		}
		
		if (setupNewBundle) {
			setupBundleAndPromotionIcon ();
		}
	}

	/// <summary>
	/// A new bundle takes the slot after the current bundles and promos. This assumes those icons
	/// sit in slots 1 to N with no gaps.
	/// </summary>
	public void ActivateNewBundleIcon(BundleEventData.BundleType type) {
		// Returns until setupBundleAndPromotionIcon has created the maps.
		if (bundleIconMap == null) {
			return;
		}
		if (!bundleIconMap.ContainsKey(type)) {
			
			Vector3 StarterBundleIconPos = new Vector3(0.0f, 0.0f, 0.0f);
			
			Transform _tempTransform = initialBundleIcon(type);

			// With two bundles and one promo shown, the new bundle goes into Package_4.
			Transform bundleParent = LeftPanel.FindChild("Anim/Package_"+(bundleIconMap.Keys.Count+promoIconMap.Keys.Count+1).ToString());
			if (bundleParent != null && _tempTransform != null) {
				_tempTransform.parent = bundleParent;
				_tempTransform.localPosition = new Vector3(StarterBundleIconPos.x, StarterBundleIconPos.y, StarterBundleIconPos.z);
				_tempTransform.localScale = Vector3.one;

				bundleIconMap.Add(type, _tempTransform.GetComponent<Button2D>());
				ShowBundleIcon(type, true);
					
				TextCtrl _tempTextCtrl = _tempTransform.GetComponentInChildren<TextCtrl>();
				bundleTimeCountMap.Add(type, _tempTextCtrl);
				bundleLastTime.Add(type, -1);
			}
		}
	}

	/// <summary>
	/// The same slot rule for a promotion; it also returns when no promotion data exists for the
	/// name.
	/// </summary>
	public void ActivateNewPromoIcon(string promoName) {
		if (promoIconMap == null) {
			return;
		}
		if (!promoIconMap.ContainsKey(promoName)) {
			
			Vector3 StarterBundleIconPos = new Vector3(0.0f, 0.0f, 0.0f);
			PromopackageData _promoData = AdsPromoManager.GetInstance().GetExistPromotionDataFromType(promoName);
			if( _promoData == null) {
				return;
			}
			Transform _tempTransform = initialPromoIcon(_promoData.IconType);
			
			Transform promoParent = LeftPanel.FindChild("Anim/Package_"+(promoIconMap.Keys.Count+bundleIconMap.Keys.Count+1).ToString());
			if ( promoParent != null && _tempTransform != null) {
				_tempTransform.parent = promoParent;
				_tempTransform.localPosition = new Vector3(StarterBundleIconPos.x, StarterBundleIconPos.y, StarterBundleIconPos.z);
				_tempTransform.localScale = Vector3.one;
				
				promoIconMap.Add(promoName, _tempTransform.GetComponent<Button2D>());
				ShowPromoIcon(promoName, true);
				
				TextCtrl _tempTextCtrl = _tempTransform.GetComponentInChildren<TextCtrl>();
				promoTimeCountMap.Add(promoName, _tempTextCtrl);
				promoLastTime.Add(promoName, -1);
			}
		}
	}
	
	/// <summary>
	/// Picks a prefab by bundle type and instantiates it at the origin; other types return null,
	/// which callers check before using the result.
	/// </summary>
	private Transform initialBundleIcon(BundleEventData.BundleType type) {
		Vector3 StarterBundleIconPos = new Vector3(0.0f, 0.0f, 0.0f);
		
		Transform BundleIconTransform = null;
		switch (type) {
		case BundleEventData.BundleType.StarterPack:
			BundleIconTransform = Instantiate(StarterBundleIcon, StarterBundleIconPos, Quaternion.identity) as Transform;
			break;
		case BundleEventData.BundleType.HeartPack:
			BundleIconTransform = Instantiate(HeartBucketBundleIcon, StarterBundleIconPos, Quaternion.identity) as Transform;
			break;
		case BundleEventData.BundleType.FirstTimeBuyerPack:
			BundleIconTransform = Instantiate(FirstTimeBuyBundleIcon, StarterBundleIconPos, Quaternion.identity) as Transform;
			break;
		default:
			break;
		}
		return BundleIconTransform;
	}

	/// <summary>
	/// Instantiates PromoPackageIcon, then swaps its Anim/Sprite/Icon/IconSprite sprite for the one
	/// stored under iconType.
	/// </summary>
	private Transform initialPromoIcon(string iconType) {
		Vector3 PromoPackageIconPos = new Vector3(0.0f, 0.0f, 0.0f);
		
		Transform PromoPackageIconTransform = null;

		PromoPackageIconTransform = Instantiate(PromoPackageIcon, PromoPackageIconPos, Quaternion.identity) as Transform;
		SpriteRenderer PromoIconSpriteRenderer = PromoPackageIconTransform.FindChild("Anim/Sprite/Icon/IconSprite").GetComponent<SpriteRenderer>();
		Sprite newPromoIconSprite = SpriteManager.GetSpriteByKey(iconType, SpriteManager.Category.Generic);
		PromoIconSpriteRenderer.sprite = newPromoIconSprite;

		return PromoPackageIconTransform;
	}

	/// <summary>
	/// Reports the gold purchase with the map screen as source and removes itself, so the listener
	/// added when the gold popup opened handles one report.
	/// </summary>
	private void onPurchaseSuccessCallback(string productId, int amount) {
		AnalyticsHelper.getInstance().GetGold(productId,ScreenType.MapScreen.ToString());
		GoldStoreManager.Instance.OnGoldAdded.RemoveListener(new UnityEngine.Events.UnityAction<string,int>(onPurchaseSuccessCallback));
	}
	#endregion
}
