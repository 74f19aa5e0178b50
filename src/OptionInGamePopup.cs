/*
 * Pause-menu popup with a row of side-bar buttons for close, quit, language, how to play, gold,
 * music, sound, ads and, in debug builds, a debug menu. Init stores a parameter string before
 * Start runs. Start reads the side-bar position and an ads-showing flag from it, subscribes to
 * gold changes and slides the buttons in one after another. ProcessInput ignores input while the
 * popup is being destroyed, still opening, or an ad is marked as showing. DespawnPopup slides the
 * buttons out in reverse order, and IsFinishedDestroy waits until all of them are hidden. Update
 * re-lays out the popup and reacts to Resume messages queued for the option scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Events;
using ChartboostSDK;

public class OptionInGamePopup : BasePopup
{
    #region field

    public Button2D buttonClose;
    public Button2D buttonMore;
    public Button2D buttonQuit;
    public Button2D buttonLanguage;
    public Button2D buttonDebug;
    public Button2D buttonMusic;
    public Button2D buttonSound;
    public Button2D buttonAds;
    public Button2D buttonHow;
    public Button2D buttonGold;
    public TextCtrl TxtGoldCount;
    [SerializeField] private Transform AdsGrp;
    public float ButtonMovingDelayGap = 0.1f;
    private TextCtrl titleText;
    private TextCtrl musicText;
    private TextCtrl soundText;
    private TextCtrl followUsText;
    private TextCtrl versionText;
    private Vector3 closeOrigin;
    private string param;
    public List<Button2D> sideBarBtns;
    private Transform sideBar;
    /// <summary>
    /// While true, ProcessInput handles no buttons; it is read from the third param field and
    /// cleared by adCloseCallBack.
    /// </summary>
    private bool isAdsShow;
    private ChartBoostController chartBoost;
    /// <summary>
    /// Platform on which the "superAdvertisment" child is hidden in Start.
    /// </summary>
    private RuntimePlatform hideAdsPlatform = RuntimePlatform.IPhonePlayer;

    #endregion field

    #region method

    private void Start()
    {
        node = transform.FindChild("MainAdsGrp/TransformNode");
        if(Application.platform == hideAdsPlatform)
            node.FindChild("superAdvertisment").gameObject.SetActive(false);

        #region text

        sideBar = transform.FindChild("Bottom");
        versionText = sideBar.FindChild("Version").GetComponent<TextCtrl>();
        versionText.Text = "v 1.53.02";

        #endregion text
        SetAllText();

        Debug.LogWarning("OptionInGamePopup:Start");
		// param must hold at least x|y, e.g. "120|40|true" places the side bar at (120, 40) and
		// sets isAdsShow. With fewer than two fields the lines below throw.
		string[] all = param.Split('|');
        if (all.Length > 2)
        {
            isAdsShow = System.Convert.ToBoolean(all[2]);
        }
        Debug.LogWarning("OptionInGamePopup:Start isAdsShow:" + isAdsShow);
		closeOrigin = new Vector3(float.Parse(all[0]), float.Parse(all[1]), buttonClose.transform.position.z);
        sideBar.transform.position = closeOrigin;
        // Balanced by UnsubscribeGoldChangedEvent in DespawnPopup, so the handler stops after the
        // popup leaves.
        PPLSDK.GoldStore.OnGoldChanged += onCurrencyBalanceChanged;

        //Debug only button
        if (Debug.isDebugBuild)
        {
            // The debug button takes part in slide and readiness checks only in debug builds.
            // Otherwise it is nulled so its input branch is skipped.
            sideBarBtns.Add(buttonDebug);
        }
        else
        {
            buttonDebug = null;
        }

        for (int i = 0; i < sideBarBtns.Count; ++i)
        {
            // Staggers the slide-in, e.g. with a 0.1 gap the buttons start at 0, 0.1, 0.2 seconds.
            sideBarBtns[i].SetShow(true, i * ButtonMovingDelayGap);
        }

        updateGold();
        UpdateLayout();
        toShow = true;

        SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.OptionScene);

        showQuitButton();
    }

    public override void Init(string param)
    {
        base.Init(param);
        this.param = param;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (toDestroy)
        {
            return false;
        }

        // Input waits until the open animation is playing and the side buttons are visible, so
        // nothing can be pressed mid-animation.
        if (!IsReady())
        {
            return false;
        }

        if(isAdsShow)
        {
            return false;
        }
        //keep at the top of the process
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            // send message
			MessageData md = new MessageData();

			md.To = (int)SceneType.GAMESCREEN;
			md.From = (int)SceneType.OPTION_GAMESCREEN;
			md.EventType = (int)SceneEvent.Resume;
			SceneManager.inst.PushMessageData(md);

			SceneStateManager.SwitchToPreviousScene();

            return true;
        }
        // The debug, how-to-play and language branches do not return, so the same input still
        // reaches the buttons checked after them.
        if (buttonDebug != null && buttonDebug.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            PopupInSceneManager.inst.SpawnPopup("DebugPopup");
        }
        if (buttonHow != null && buttonHow.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            PopupInSceneManager.inst.SpawnPopup(PopupType.HowToPlayPopup);
        }
        if (buttonMore != null && buttonMore.ProcessInput(pressed, hold, released, ray))
        {
            return true;
        }
        if (buttonQuit != null && buttonQuit.ProcessInput(pressed, hold, released, ray))
        {
			// In a level, quitting goes through a give-up confirmation shown over this popup.
			// Elsewhere it goes straight to the welcome screen.
			if (SceneManager.inst.currentSceneName == "GameScreen")
			{
				// put cover for back to Map scene
				PopupInSceneManager.inst.SpawnSpecialPopup(PopupType.GiveupConfirmPopup,
														PopupType.OptionPopup);
			}

            else
            {	//MapScene
                SceneManager.inst.LoadScene("WelcomeScreen", false, true);
            }

			return true;
        }
        if(buttonLanguage != null && buttonLanguage.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.SpawnPopup("LanguagePopup");
        }
        if (buttonAds != null && buttonAds.ProcessInput(pressed, hold, released, ray))
        {
            if(!isAdsShow)
            {
                string url = GameConfig.inst.GetStaticAdsURL();
                // Opens the ad link only when the config gives a non-empty URL.
                if (url != null && url != string.Empty)
                {

                    AnalyticsHelper.getInstance().ViewAdvertisement("PauseScreenAds");

                    ApplicationHelper.OpenURL(url, true);
                }
            }
        }
        if(buttonGold != null && buttonGold.ProcessInput(pressed, hold, released, ray))
        {
            if (PPLSDK.GoldStore.IsGoldMarketActive)
            {

                AnalyticsHelper.getInstance().ViewScreen(Analytics.ScreenType.GoldScreen, Analytics.ScreenType.MapScreen);

                // The listener removes itself after one purchase, see onPurchaseSuccessCallback.
                GoldStoreManager.Instance.OnGoldAdded.AddListener(onPurchaseSuccessCallback);
                PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup);
                return true;
            }
        }
        if(buttonMusic != null)
        {
            // Music and sound are processed but their results are ignored, so toggling them lets
            // the method fall through and return false.
            buttonMusic.ProcessInput(pressed, hold, released, ray);
        }
        if(buttonSound != null)
        {
            buttonSound.ProcessInput(pressed, hold, released, ray);
        }
        return false;
    }

    public override void DespawnPopup()
    {
        base.DespawnPopup();
        UnsubscribeGoldChangedEvent();
        // Reverse stagger: with 3 buttons the last leaves at 0, the middle at 0.1 and the first at
        // 0.2 seconds.
        for (int i = sideBarBtns.Count - 1; i >= 0; --i)
        {
            sideBarBtns[i].SetShow(false, (sideBarBtns.Count - i - 1) * ButtonMovingDelayGap);
        }
		toDestroy = true;
    }

    public override void SetAllText()
    {
    }

    public override bool IsFinishedDestroy()
    {
        if (!base.IsFinishedDestroy())
        {
            return false;
        }
        // Destruction is finished only when the base popup is done and every side button has
        // finished hiding.
        for (int i = sideBarBtns.Count - 1; i >= 0; --i)
        {
            if (!sideBarBtns[i].IsHidden())
            {
                return false;
            }
        }
        return true;
    }

    #endregion method

    #region private method

    private bool IsReady()
    {
        // Checks layer 0 of the animator on the ads node; any state other than "Open" counts as
        // not ready.
        if (!node.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"))
        {
            return false;
        }

        for (int i = 0; i < sideBarBtns.Count; i++)
        {
            // The quit button is exempt because showQuitButton may leave it under sequence
            // control, so it can stay hidden without blocking input.
            if (sideBarBtns[i].IsHidden() && sideBarBtns[i].transform != buttonQuit.transform)
            {
                return false;
            }
        }
        return true;
    }

	private void CheckSceneStateMessage(){
		List<MessageData> msgList = SceneStateManager.GetMessageDataListFromDestination(SceneStateManager.SceneStateType.OptionScene);

		if(msgList != null && msgList.Count>0){

			Utils.LogWarning("OptionPopup.CheckSceneStateMessage() MSG.Count: "+msgList.Count);

			for(int i=0;i< msgList.Count;i++){
				MessageData msg = msgList[i];

				// Only Resume messages act: they resume the game scene manager if one exists, then
				// despawn the popup and restore the previous scene state.
				if(msg.EventType == (int) SceneEvent.Resume){
					Utils.LogWarning("OptionPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");

					GameScenes.GameSceneManager gs = GameScenes.GameSceneManager.inst;

					if(gs != null){
						GameScenes.GameSceneManager.inst.Resume();
					}

					PopupInSceneManager.inst.DespawnPopup(this, false, true);
					SceneStateManager.SwitchToPreviousScene();
				}
			}

			SceneStateManager.ClearMessageDataFromDestination(SceneStateManager.SceneStateType.OptionScene);
		}
	}

    #endregion private method

    public override void Update()
    {
        base.Update();
        if (Main.doUpdateLayout)
        {
            UpdateLayout();
        }
		CheckSceneStateMessage();
    }

    #region private method

    private void UpdateLayout()
    {
        //ads
        var boardCenter = GameScenes.GameSceneManager.boardManager.GetCenterBoardPosition();
        AdsGrp.position = new Vector3(boardCenter.x, AdsGrp.position.y, AdsGrp.position.z);

        //update gold
        buttonGold.transform.position = new Vector3(sideBar.transform.position.x - 10 * Main.APP_SCALE,
                                                    Screen.height - 70 * Main.APP_SCALE,
                                                    buttonGold.transform.position.z);

        //update version holder position
        var newVersionPosition = versionText.transform.localPosition;
        // Version text sits at x 122 in landscape and -45 in portrait.
        newVersionPosition.x = Main.IsLandscape() ? 122 : -45;
        versionText.transform.localPosition = newVersionPosition;
    }

    private void updateGold()
    {
        try
        {
            // A NullReferenceException here is caught and logged instead of thrown.
            TxtGoldCount.Text = PPLSDK.GoldStore.GetGoldLeft().ToString();
        }
        catch (NullReferenceException)
        {
            UnityEngine.Debug.Log("Trying to access deleted Level Select GUI");
        }
    }

	private void onCurrencyBalanceChanged(int goldLeft)
    {
        updateGold();
    }

    public void UnsubscribeGoldChangedEvent()
    {
        PPLSDK.GoldStore.OnGoldChanged -= onCurrencyBalanceChanged;
    }

    #endregion private method

    #region ChartBoost

    public void SetupChartboostCallBack()
    {
        Debug.LogWarning("OptionInGamePopup:SetupChartboostCallBack");
        // Registers adCloseCallBack to be called when an ad closes.
        TALRORAChartBoostController.GetInstance().SetupCloseAdCallBack(adCloseCallBack);
    }

	private void adCloseCallBack(CBLocation location)
    {
        Debug.LogWarning("OptionInGamePopup:adCloseCallBack");
        // Clearing the flag lets ProcessInput handle buttons again, and unbinding stops later ads
        // from reaching this popup.
        isAdsShow = false;
        TALRORAChartBoostController.GetInstance().UnbindAllCallBack();

        //fire close ad event
        StandardEventWrapper.GetInstance().MarketingAdsPresentComplete("chartboost");
    }

    private void showQuitButton()
    {
        // If a sequence event is set for the quit button at the last unlocked node,
        // SequenceManager decides its display. Otherwise it is enabled at once.
        if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(buttonQuit.transform, "OptionInGamePopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false)))
        {
            SequenceManager.SetDisplayForAsset(buttonQuit.transform, "OptionInGamePopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
        }
        else
        {
            buttonQuit.EnableButton(true);
        }
    }

    #endregion ChartBoost

    private void onPurchaseSuccessCallback(string productId, int amount)
    {
        AnalyticsHelper.getInstance().GetGold(productId, Analytics.ScreenType.MapScreen.ToString());
        // Removing itself makes the listener fire once per gold shop visit.
        GoldStoreManager.Instance.OnGoldAdded.RemoveListener(onPurchaseSuccessCallback);
    }
}
