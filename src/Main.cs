/*
 * Boots the game and stays alive across scenes. Awake sizes the UI from the screen. Start converts
 * old saves and runs the initialize coroutine, which waits for the CYROTO backend, brings up the
 * game managers, analytics and ad trackers, and then picks the first scene. The static scale,
 * board and flag fields are shared state, read elsewhere through Main or the inst singleton.
 * Pause, resume and quit end or start the analytics session and save several managers' status, and
 * a pause during play can raise the pause popup. The first scene for a returning player depends on
 * progress, on SkipTitleScreen or PlayButtonPressed, on the "Holloween" campaign and on whether a
 * bundle is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GameScenes;
using NorneRel.Analytics;


public class Main : MonoBehaviour { 
	public const string JNCS_APPFLERY_DEVKEY_IOS = "YOUR_APPSFLYER_DEV_KEY";
	public const string JNCS_APPFLYER_DEVKEY_GP = "YOUR_APPSFLYER_DEV_KEY";
	public const string IOS_APPID = "YOUR_IOS_APP_ID";
	
	public const string APP_VERSION_STRING = "1.53.02";
	public static bool debugGenerateAllData = false;
	public static string GAME_PREFIX = "TALRORA";
	
	/// <summary>
	/// BASE_WIDTH and BASE_HEIGHT are the reference layout size that UpdateLayout divides the real
	/// screen by to get APP_SCALE and APP_HEIGHT_SCALE.
	/// </summary>
	public static float BASE_WIDTH = 768f;
	public static float BASE_HEIGHT = 1024f;
	public static float BASE_DPI = 132f;
	public static float APP_SCALE = 1f;
	public static float APP_HEIGHT_SCALE = 1f;
	public static float APP_SCALE_NOCOMPENSATE = 1f;
	public static float UI_COMPENSATE_RATIO = 1f;
	public static bool IS_TABLET = false;
	public static bool ShouldShowAds = false;
	
	public static Main inst;
	public static bool IsGoToBriefPopupExist = false;
	public static bool SkipTitleScreen = true;
	public static bool IsFromLoaderScene = false;
	public static bool doUpdateLayout = false;
	
	public static  float BOARD_SCALE = 1.4f;
	public static  float BOARD_SCALE_LANDSCAPE = 1.51f;
    public static  float BOARD_TILESIZE = 80f;
    public static float BOARD_OBJECTIMAGESIZE = 128f;
    /// <summary>
    /// Evaluated in textual order after the two sizes above, giving 80 / 128 = 0.625. Changing
    /// either size at run time does not update it.
    /// </summary>
    public static  float BOARD_OBJECTSCALE = BOARD_TILESIZE / BOARD_OBJECTIMAGESIZE;
    public static  int BOARD_STARTLOCATION_X = 40;
    public static  int BOARD_STARTLOCATION_Y = 680;
    /// <summary>
    /// Becoming true lets the comeback path leave its wait in initialize. That happens at once when
    /// SkipTitleScreen is true, or later through PlayButtonPressed.
    /// </summary>
    public bool CanStartMiniLoader { get; private set; }
    public bool CanShowPlayButton { get; private set; }
    public bool IsHaveBundle { get; private set; }
    /// <summary>
    /// Becomes true once initialize has registered all trackers. OnApplicationPause only calls
    /// OpenApp on resume after that.
    /// </summary>
    private bool isInit = false;
	public static int START_CAMPAIGN_LV = 17;
    [SerializeField] public bool ForceTabletInEditor = false;
    [SerializeField] public GoogleAnalyticsV3 GoogleAnalytics;
    public HolidayEventRewardManager HolidayEventtRewardManager;
    /// <summary>
    /// Set by the CYROTO.Init callback. initialize waits on it before touching any other manager.
    /// </summary>
    private bool isInited;
    private TALRORAHolidayItemChecker itemUnlockedChecker;

	/// <summary>
	/// Sets the singleton and the layout before any Start runs, so other objects can read the scale
	/// fields from their own Start. The version string is written to PlayerPrefs on every launch.
	/// </summary>
	void Awake()
	{
		inst = this;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		UpdateLayout();
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;
		
		PlayerPrefs.SetString("APP_VERSION_STRING", APP_VERSION_STRING);
	}

	void Start()
	{
		// DontDestroyOnLoad keeps this object and its coroutine running through the scene loads
		// that initialize triggers. Old save data is converted before any manager loads it.
		DontDestroyOnLoad(this);
        OldFormatConverter.checkAndConvertOldSaveData();
		StartCoroutine(initialize());
	}

	/// <summary>
	/// Computes the screen diagonal in inches from dpi. Below 6 inches the device is a phone with
	/// ratio 1. Otherwise it is a tablet whose ratio falls from 1 at 6 inches to 0.6 at 7.5 inches
	/// and stays at 0.6 beyond that, because Lerp clamps t to 0..1. A 6.75-inch screen gives t =
	/// 0.5 and a ratio of 0.8. Portrait always resets the ratio to 1.
	/// </summary>
	private void UpdateLayout()
	{
		float DPI = Screen.dpi;
		float widthInch = ((float)Screen.width) / DPI;
		float heightInch = ((float)Screen.height) / DPI;
		float screenSize = Mathf.Sqrt( Mathf.Pow(widthInch, 2) + Mathf.Pow(heightInch ,2));

        if(screenSize < 6)
        {
            IS_TABLET = false;
            UI_COMPENSATE_RATIO = 1f;
        } else {

            IS_TABLET = true;

            float ratio = ( screenSize - 6f ) / 1.5f;
            UI_COMPENSATE_RATIO = Mathf.Lerp ( 1f, 0.6f , ratio );
        }

		if (IsLandscape() == false)
            UI_COMPENSATE_RATIO = 1f;

		// With width 1536 and ratio 0.8, APP_SCALE = 1536 * 0.8 / 768 = 1.6.
		// APP_SCALE_NOCOMPENSATE divides the ratio back out, giving 2.
		APP_SCALE = ((float)Screen.width * UI_COMPENSATE_RATIO )/ BASE_WIDTH;
		APP_HEIGHT_SCALE = ((float)Screen.height * UI_COMPENSATE_RATIO)/ BASE_HEIGHT;
		APP_SCALE_NOCOMPENSATE = APP_SCALE / UI_COMPENSATE_RATIO;
	}
	
	/// <summary>
	/// A square screen counts as landscape because the test is &gt;= 1.
	/// </summary>
	public static bool IsLandscape() {
		return ((float)Screen.width/(float)Screen.height) >= 1f;
	}
	
	void Update()
	{
		// While doUpdateLayout stays true, the layout is recomputed every frame, following
		// rotation or resolution changes.
		if (doUpdateLayout) {
			UpdateLayout();
		}
		
		// Debug-build shortcut: pressing G grants 500 gold.
		if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.G))
	    {
	        CYROTO.GoldStore.GiveGold(500);
	    }
	}
	
	IEnumerator initialize()
    {
        // The callback ignores the success flag, so once it runs, the wait below ends whether or
        // not the backend init succeeded. The store assets are set here because
        // ConvertStoreAssetsToDictionary reads GoldStore.StoreAssets later.
        CYROTO.Init("JungleCubes", "YOUR_GAME_SECRET", APP_VERSION_STRING, (success) =>
        {
            CYROTO.GoldStore.SetStoreAssets(new TALRORAStoreAssets());
            this.isInited = true;
        }, new string[] { "user_birthday" });

        while (!this.isInited)
        {
            yield return null;
        }

		AdsPromoManager adsPromoManager = new AdsPromoManager();
        GoldStoreManager.Instance.Init();
        // LevelDataManager must be loaded before UserProgressHandler is initialized with its
        // adventure data and level pack below.
        LevelDataManager.Init(TALRORALevelDataLoaderDelegate.LoadLevelDataPack);
		SceneStateManager.Init();
		BoosterManager.inst.Init();
        SelectedBoosterUtil.LoadData();
        BoosterChestUtil.LoadData();
        GameConfig.LoadGameConfig();
        GameSetting.LoadGameSetting();
		AudioManager.inst.PlayBGM(BGM.WELCOME_SCENE, true);
		Localization.inst.Init(GameSetting.inst.languageCode);
		SequenceManager.Init();
	    BundlePackagemanager.Init();
	    HolidayVisitRecordManager.Init();
	    PopupDisplayRecordManager.Init();

        Input.multiTouchEnabled = false;
        UserProgressHandler.GetInstance().Initialize(LevelDataManager.adventureData,  LevelDataManager.levelDataPack);
		UserItemHandler.GetInstance().Initialize();

        SceneBundleManager.inst.Init();

        // Must run before forwardToScene, which reads HolidayEventtRewardManager through
        // shouldForwardToAdCalendayScene.
        this.initHolidayEventSystem();

        if (CYROTO.IsLoggedIn)
        {
            FriendProgressHandler.GetInstance().Initialize();
        }

        // Records the first launch date in UTC as yyyy/MM/dd and never overwrites it afterwards.
        PersistentStorage.SetStringIfNotExist("InstallDate", DateTime.UtcNow.ToString("yyyy/MM/dd"));

		// Registers the Google, Facebook and Flurry bridges with the shared analytics manager.
		// Flurry receives its key through the "APIKey" entry of a data dictionary.
		var googleV3 = new AnalyticsBridge_Google(this.GoogleAnalytics);
        NorneRel.Services.GetService<IAnalyticsManager>().AddAnalyticsBridge(googleV3);
        var facebookAnalytic = new AnalyticsBridge_Facebook();
        NorneRel.Services.GetService<IAnalyticsManager>().AddAnalyticsBridge(facebookAnalytic);
        var flurryAndroid = new AnalyticsBridge_Flurry_Android();

        Dictionary<string, string> data = new Dictionary<string, string>();
        data["APIKey"] = "YOUR_FLURRY_API_KEY";
        flurryAndroid.setData(data);

        NorneRel.Services.GetService<IAnalyticsManager>().AddAnalyticsBridge(flurryAndroid);

		FacebookAdsEventTracker facebookEventTracker = new FacebookAdsEventTracker();
		AdsEventCenter.GetInstance().AddTracker(facebookEventTracker);
		GoogleAdsEventTracker googleAnalyticTracker = new GoogleAdsEventTracker(this.GoogleAnalytics);
		AdsEventCenter.GetInstance().AddTracker(googleAnalyticTracker);

        // The AppsFlyer tracker gets product names and prices keyed by market product ID, taken
        // from the store's currency packs, along with an empty app ID.
        string appId = string.Empty;
        Dictionary<string, string> appFlyerProductNameDic = new Dictionary<string, string>();
        Dictionary<string, float> appFlyerProductPriceDic = new Dictionary<string, float>();
        ConvertStoreAssetsToDictionary(GoldStore.StoreAssets, appFlyerProductNameDic, appFlyerProductPriceDic);
        AppsFlyerAdsEventTracker appFlyers = new AppsFlyerAdsEventTracker(JNCS_APPFLERY_DEVKEY_IOS, appFlyerProductNameDic, appFlyerProductPriceDic, appId);
        AdsEventCenter.GetInstance().AddTracker(appFlyers);
        
		// Called only after the Facebook, Google and AppsFlyer trackers are all registered with
		// the event center.
		AdsEventCenter.GetInstance().ActivateApp();
		
		isInit =true;

		// Forwards the start and end of every backend call to the analytics helper, identified by
		// URL and method.
		CYROTO.ServerCallStarted += (url, method) =>
			{
				AnalyticsHelper.getInstance().StartBackendAPICall(url, method);
			};
			CYROTO.ServerCallEnded += (url, method) =>
			{
				AnalyticsHelper.getInstance().EndBackendAPICall(url, method);
			};
		
		AnalyticsHelper.getInstance().OpenAppFresh();
		
		AnalyticsHelper.getInstance().OpenApp();
		
		initSwvre();

		this.initAchievementManager();
		
		// A fresh player skips level select: level 1 is selected, its play count and analytics are
		// logged, and the game screen loads straight away.
		if(UserProgressHandler.GetInstance().Controller.IsFreshStart()) {
        	UserProgressHandler.GetInstance().Controller.IncreaseLevelPlayCount(1);
			LevelDataManager.SelectLevelById(1);
			TALRORALevelData levelData = (TALRORALevelData) LevelDataManager.GetSelectedLevelData();
			AnalyticsHelper.getInstance().PlayLevel(levelData.id, levelData.objective.ToString() ,  levelData.scoreTarget[0], false , Analytics.ScreenType.LoadingScreen);
        	
        	SceneManager.inst.LoadScene("GameScreen", false, true);
		} else {
			// A returning player waits below until CanStartMiniLoader is true, checking once per
			// frame. With SkipTitleScreen set this is immediate; otherwise it takes a
			// PlayButtonPressed call.
			int lastUnlockLVId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false);
			ComebackSequenceTo forwardScene = SequenceManager.GetSceneToLoadWhenComeback(lastUnlockLVId);
			if(SkipTitleScreen )
			{
				CanStartMiniLoader = true;
			}
			
			CanShowPlayButton = true;
			while(CanStartMiniLoader == false)
				yield return null;
			forwardToScene(lastUnlockLVId, forwardScene);
		}
		
		// A backend host name containing "test" shows the staging warning.
		if(CYROTO.HostName.Contains("test"))
		{
			HUDFPS.GetInstance().ShowStagingWarning();
		}
		
		// Seeds Unity's random generator from the millisecond part of the UTC clock, a value from
		// 0 to 999.
		UnityEngine.Random.seed = DateTime.UtcNow.Millisecond;
		VideoAdsController.GetInstance().InitData();

        StandardEventWrapper standardEventWrapper = new StandardEventWrapper();
        if (CYROTO.IsLoggedIn)
        {
            StandardEventWrapper.GetInstance().LoginEvent();
        }
	}

	/// <summary>
	/// Debug builds use the debug Swrve key and release builds the release key; both pass the app
	/// version.
	/// </summary>
	void initSwvre()
	{
		if(Debug.isDebugBuild == false)
		{
			
			SwrvePluginHelper.GetInstance().Init(0
		                                     , "YOUR_SWRVE_API_KEY",
		                                     APP_VERSION_STRING, null);
		} else 
		{
			SwrvePluginHelper.GetInstance().Init(0
		                                     , "YOUR_SWRVE_DEBUG_API_KEY",
		                                     APP_VERSION_STRING, null);
		}
	}
	
	/// <summary>
	/// Releases the wait in initialize and records whether the asset bundle is loaded. This is the
	/// only place IsHaveBundle is set, and forwardToScene's None case reads it.
	/// </summary>
	public void PlayButtonPressed(bool isBundleLoaded)
	{
		CanStartMiniLoader = true;
		IsHaveBundle = isBundleLoaded;
	}
	
	/// <summary>
	/// BriefPopup opens LevelSelect, sets the flag that asks for the brief popup and selects the
	/// last unlocked level. GameScene logs that level and loads it directly. None prefers the
	/// "Holloween" calendar scene, then LevelSelect if a bundle is present, and otherwise shows a
	/// warning popup whose callback loads the bundle loader scene whatever its result.
	/// </summary>
	private void forwardToScene(int lastUnlockLevel, ComebackSequenceTo forwardScene)
	{
		switch(forwardScene) {
			case ComebackSequenceTo.BriefPopup:
				SceneManager.inst.LoadScene("LevelSelect", false, true);
				IsGoToBriefPopupExist = true;
				LevelDataManager.SelectLevelById(lastUnlockLevel);
				break;
			case ComebackSequenceTo.GameScene:
				UserProgressHandler.GetInstance().Controller.IncreaseLevelPlayCount(1);
				LevelDataManager.SelectLevelById(lastUnlockLevel);
				TALRORALevelData levelData = (TALRORALevelData) LevelDataManager.GetSelectedLevelData();
				AnalyticsHelper.getInstance().PlayLevel(levelData.id, levelData.objective.ToString() ,  levelData.scoreTarget[0], false , Analytics.ScreenType.LoadingScreen);
			
				SceneManager.inst.LoadScene("GameScreen", false, true);
				IsGoToBriefPopupExist = false;
				break;
			case ComebackSequenceTo.None:
			
				if (this.shouldForwardToAdCalendayScene()) {
					SceneManager.inst.LoadScene("HalloweenAdvent", false, true);
				} else if(IsHaveBundle) {
					SceneManager.inst.LoadScene("LevelSelect", false, true);
				}else {
					PopupInSceneManager.inst.SpawnPopup(PopupType.AssetBundleWarningPopup, string.Empty, (result) => {
						SceneManager.inst.LoadScene("AssetBundleLoaderScene", false, true);
					});
				}
				
				IsGoToBriefPopupExist = false;
				break;
		}
	}

	/// <summary>
	/// Debug builds turn server time checks off in DateTimeUtil and release builds turn them on.
	/// The item checker is kept in a field while its method is registered as the reward manager's
	/// unlock test.
	/// </summary>
	private void initHolidayEventSystem()
	{
        this.HolidayEventtRewardManager = new HolidayEventRewardManager(CYROTO.GoldStore.RewardManager, CYROTO.GiftManager);

        if (UnityEngine.Debug.isDebugBuild) {
			DateTimeUtil.Inst.AllowServerChecks = false;
		}
		else {
			DateTimeUtil.Inst.AllowServerChecks = true;
		}

        this.itemUnlockedChecker = new TALRORAHolidayItemChecker();
        this.HolidayEventtRewardManager.RegisterItemStatusChecker(
            new HolidayEventRewardManager.IsItemUnlocked(this.itemUnlockedChecker.IsItemUnlocked));

	}

	/// <summary>
	/// True only when the "Holloween" campaign is active, the last unlocked node is at least
	/// START_CAMPAIGN_LV and the event has not been visited yet. At node 20 with an active,
	/// unvisited campaign it returns true; at node 16 it returns false.
	/// </summary>
	private bool shouldForwardToAdCalendayScene()
	{
		int lastUnlockLVId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false);
		if (HolidayEventtRewardManager.IsCampaignActive("Holloween") && lastUnlockLVId >= START_CAMPAIGN_LV) {
			if (HolidayVisitRecordManager.IsEventAlreadyVisit("Holloween")) {
				return false;
			}
			else {
				return true;
			}
		}
		return false;
	}
	
	private void initAchievementManager() {
		AchievementManager.Init();
	}
	
	/// <summary>
	/// Going to the background ends the analytics session, schedules local notifications and saves
	/// the bundle, ads promo, holiday, popup and video status. Returning starts a session, logs
	/// OpenApp once initialize has finished and cancels pending notifications.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		Debug.LogWarning("Main.OnApplicationPause Pause:" + pause);
		
		if(pause)
		{
			AnalyticsCenter.getInstance().endSession();
			
			TALRORALocalNotificationManager.GetInstance().StartNotification();
			BundlePackagemanager.SaveStatusDataWhenQuit();
			AdsPromoManager.GetInstance().SaveStatusDataWhenQuit();
            HolidayVisitRecordManager.SaveAllStatusToFile();
			PopupDisplayRecordManager.SaveData();
			VideoAdsController.GetInstance().SaveStatusDataWhenQuit();
		} else 
		{
			AnalyticsCenter.getInstance().startSession();
			if(isInit)
				AnalyticsHelper.getInstance().OpenApp();
			
			TALRORALocalNotificationManager.GetInstance().CancelAllNotification();
        }
		
		// The pause popup appears only during gameplay or the booster-active state, and only when
		// no tutorial is on, the game is running and no in-game booster is active.
		if(pause) {	
			if(GameScenes.GameSceneManager.inst != null) {
				if(SceneStateManager.CurrentScene == SceneStateManager.SceneStateType.GamePlayScene ||
						SceneStateManager.CurrentScene == SceneStateManager.SceneStateType.BoosterActive) {
					if(PopupInSceneManager.inst != null
                        && !TutorialManager.inst.IsOn()
                        && GameScenes.GameSceneManager.IsRunning 
						&& GUIManager.inst != null
						&& BoosterManager.inst.CurrentActiveIngameBooster == null) {
							GUIManager.inst.ShowPausePopup();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Makes the same saves as a pause but does not schedule notifications.
	/// </summary>
	void OnApplicationQuit()
	{
		Debug.LogWarning("Main.OnApplicationQuit Pause");
		
		Debug.LogWarning("Main.OnApplicationQuit : FlurryAndroid.onEndSession()");
		
		AnalyticsCenter.getInstance().endSession();
		
		BundlePackagemanager.SaveStatusDataWhenQuit();
		AdsPromoManager.GetInstance().SaveStatusDataWhenQuit();
        HolidayVisitRecordManager.SaveAllStatusToFile();
		PopupDisplayRecordManager.SaveData();
		VideoAdsController.GetInstance().SaveStatusDataWhenQuit();
	}		
	
    /// <summary>
    /// Leaves both dictionaries untouched if either is null. Otherwise it clears both and fills
    /// them from each currency pack, keyed by market product ID. Dictionary.Add throws
    /// ArgumentException if two packs share a product ID.
    /// </summary>
    private void ConvertStoreAssetsToDictionary(Soomla.Store.IStoreAssets storeAsset , Dictionary<string , string> outCurrencyNames ,Dictionary<string , float> outCurrencyValue)
    {
		if(outCurrencyNames == null || outCurrencyValue == null)
			return;

		outCurrencyNames.Clear();
		outCurrencyValue.Clear();

		Soomla.Store.VirtualCurrencyPack[] virtualCurrencyPacks = storeAsset.GetCurrencyPacks();
        for (int i = 0; i < virtualCurrencyPacks.Length; i++)
        {
            Soomla.Store.PurchaseWithMarket purchase = virtualCurrencyPacks[i].PurchaseType as Soomla.Store.PurchaseWithMarket;
			outCurrencyNames.Add(purchase.MarketItem.ProductId ,virtualCurrencyPacks[i].Name);
			outCurrencyValue.Add(purchase.MarketItem.ProductId , (float)purchase.MarketItem.Price);
        }
    }
}
