/*
 * Shows the briefing for the selected level before play and starts the level from it. Start reads
 * the level data to fill the title, the objective text and icons, and the star gauge, then hands
 * the start-game booster buttons to BoosterManager. BoosterManager holds a temporary gold balance
 * that selections spend or refund, while currentActualGold keeps the value the gold text animates
 * from. Pressing play with hearts left saves the booster state, buys the chosen boosters, enters
 * or reinitializes the game scene and despawns the popup after 1.4 s. Init must run before Start,
 * because Start reads the opener name that Init stores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Soomla.Store;

public class BriefPopup : SnapCenterPopup {
	public Button2D buttonClose;
	public Button2D buttonPlay;
	public TextCtrl titleText;
	public TextCtrl objectiveText;
	public TextCtrl goldText;
	public Transform GoldIndicator;

	public StarGauge starGauge;
	public Transform objectiveSprite;
	/// <summary>
	/// Passed with the level id to ask whether the reward is still available; when it is not, or no
	/// RewardManager exists, GoldIndicator is hidden.
	/// </summary>
	const string REWARD_EVENT_NAME = "threeStars";

	UserProgressController userDataController;
	private List<BoosterTypeDef> boosterList;
	private List<ButtonBooster> gameBoosterButtonList;
	public const float SHOWPLAYBUTTON_DELAY = 2f;
	private string openFrom = String.Empty;
	TALRORALevelData selectedLevelData;
	/// <summary>
	/// Start value for the gold running-text animation; it is refreshed from the temporary gold
	/// before each change so the text counts from what was last shown.
	/// </summary>
	private int currentActualGold;
	/// <summary>
	/// Captured once in Start; closePopup uses it to decide between returning to LevelSelect and
	/// only re-enabling multitouch.
	/// </summary>
	private bool isInGame;

	/// <summary>
	/// Cleared after the first accepted play with hearts, so repeated taps during the 1.4 s despawn
	/// delay cannot start the level again.
	/// </summary>
	bool validClick = true;

	public override void Start() {
		base.Start();
		friendPanel.ParentPopup = "BriefPopup";

		// Clears the input state left by the tap that opened the popup, so that tap is not read
		// again by the popup's buttons.
		Input.ResetInputAxes();
		Debug.LogWarning("BriefPopup.Start() : ResetInput");
		Input.multiTouchEnabled = false;

		Input.ResetInputAxes();
		isInGame = SceneManager.inst.currentSceneName == "GameScreen";

		selectedLevelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();

		titleText.Text = Localization.T("Level").ToUpper() + " " + selectedLevelData.id;

		// For a score objective the first target is formatted with "N0", e.g. 12000 shows as
		// "12,000" under an English culture, and replaces "{0}" in the localized text.
		switch(selectedLevelData.objective) {
			case TALRORALevelData.OBJECTIVE.ReachScore :
				var targetScore = selectedLevelData.scoreTarget[0].ToString("N0");
				objectiveSprite.GetComponent<SwitchSprite>().ChangeSprite("ObjSmall_score");
				objectiveText.Text = Localization.T("InfoMoveScoreBriefing").Replace("{0}", targetScore);
				break;
			case TALRORALevelData.OBJECTIVE.DestroyGel :
				objectiveSprite.GetComponent<SwitchSprite>().ChangeSprite("ObjSmall_mud");
				objectiveText.Text = Localization.T("InfoSandBriefing");
				break;
			case TALRORALevelData.OBJECTIVE.DropToBottom :
			case TALRORALevelData.OBJECTIVE.DestroyCube :
			case TALRORALevelData.OBJECTIVE.DefeatBoss :
				// The template icon is hidden and only its clones are shown. Because a clone of an
				// inactive object starts inactive, CloneObjectiveSprite activates each one.
				objectiveSprite.gameObject.SetActive(false);

				switch(selectedLevelData.objective) {
					case TALRORALevelData.OBJECTIVE.DefeatBoss : objectiveText.Text = Localization.T("InfoBossBriefing");  break;
					case TALRORALevelData.OBJECTIVE.DestroyCube : objectiveText.Text = Localization.T("InfoOrderBriefing");  break;
					case TALRORALevelData.OBJECTIVE.DropToBottom : objectiveText.Text = Localization.T("InfoBringDownBriefing");  break;
				}

				// Icon layout by target count: 1 is centred at scale 1.1; 2 sit side by side at x
				// = ±23; 3 form a triangle with one at (0, 23) and two at y = -16; 4 form a
				// two-by-two grid. Zero or more than four targets add no icons. targetType must
				// have at least as many entries as targetNumber.
				int count = selectedLevelData.targetNumber.Count;
				if (count == 1) {
					CloneObjectiveSprite(0, 0, 1.1f, "ObjSmall_"+selectedLevelData.targetType[0]);
				}
				else if (count == 2) {
					CloneObjectiveSprite(-23, 0, 0.8f, "ObjSmall_"+selectedLevelData.targetType[0]);
					CloneObjectiveSprite(23, 0, 0.8f, "ObjSmall_"+selectedLevelData.targetType[1]);
				}
				else if (count == 3) {
					CloneObjectiveSprite(0, 23, 0.8f, "ObjSmall_"+selectedLevelData.targetType[0]);
					CloneObjectiveSprite(-23, -16, 0.8f, "ObjSmall_"+selectedLevelData.targetType[1]);
					CloneObjectiveSprite(23, -16, 0.8f, "ObjSmall_"+selectedLevelData.targetType[2]);
				}
				else if (count == 4) {
					CloneObjectiveSprite(-23, 23, 0.8f, "ObjSmall_"+selectedLevelData.targetType[0]);
					CloneObjectiveSprite(23, 23, 0.8f, "ObjSmall_"+selectedLevelData.targetType[1]);
					CloneObjectiveSprite(-23, -16, 0.8f, "ObjSmall_"+selectedLevelData.targetType[2]);
					CloneObjectiveSprite(23, -16, 0.8f, "ObjSmall_"+selectedLevelData.targetType[3]);
				}
				break;
		}

		userDataController = UserProgressHandler.GetInstance().Controller;
		var levelHighScore = userDataController.GetLevelHighScore(selectedLevelData.id);
		// The gauge is filled only for a level that already has a high score above 0, and
		// scoreTarget serves as its thresholds.
		if (levelHighScore > 0) {
			starGauge.Init(selectedLevelData.scoreTarget.ToArray());
			starGauge.BriefPopupSetStar(levelHighScore);
		}

		if (friendPanel != null) friendPanel.SetLevelId(selectedLevelData.id);

		UpdateCost();

		var isRewardAvailable = false;
		if (CYROTO.GoldStore.RewardManager != null) isRewardAvailable = CYROTO.GoldStore.RewardManager.IsRewardAvailable(REWARD_EVENT_NAME, selectedLevelData.id);
		if (isRewardAvailable == false) GoldIndicator.gameObject.SetActive(false);

		toShow = true;

		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.BriefingScene);
		AudioManager.inst.PlaySound(AudioManager.MENUPOP);

		// The order matters: the booster buttons and temporary gold must exist before the boosters
		// saved for this level are selected again.
		UpdateBoosterDataAndGui();
		alreadySelectedBoosters();
		showCloseButton();

		// The play button joins ToShowList only when the popup was opened with the
		// "LevelSelectGUI" parameter.
		if (openFrom == "LevelSelectGUI") {
			ToShowList.Add(buttonPlay);
		}
	}

	/// <summary>
	/// Seeds the temporary gold from the real balance and registers the GUI updater and the select
	/// callbacks. The running text gets the same start and end value, so it shows the balance
	/// without counting.
	/// </summary>
	public void UpdateBoosterDataAndGui() {
		boosterList = new List<BoosterTypeDef>();
		boosterList = BoosterManager.inst.GetAvaliableBoosterByType(BoosterUsageTypeDef.StartGame);
		BoosterManager.inst.CreateBoosterStatusList(boosterList);
		BoosterManager.inst.SetupBoosterGuiUpdater(updateBoosterButtonGUI);
		BoosterManager.inst.SetupTemporaryGoldAndResetMinMaxLimit(CYROTO.GoldStore.GetGoldLeft());
		currentActualGold = CYROTO.GoldStore.GetGoldLeft();
		AnimationDriver.SetupRunningTextForTextCtrl(goldText.gameObject, BoosterManager.inst.CurrentTemporaryGold, BoosterManager.inst.CurrentTemporaryGold);
		setupBoosterIcon();
		BoosterManager.inst.SetupSelectedInGameBoosterCallBack(triggerSelectedBoosterCallBack, triggerDeSelectedBoosterCallBack);
	}

	/// <summary>
	/// Restores the boosters saved for this level against a running budget. Each cost is subtracted
	/// before the unlock check, and a booster is selected only if it is unlocked and the budget is
	/// still not negative. Example: gold 100 with saved costs 60 and 50 selects the first (40 left)
	/// but not the second (-10). Once negative, the budget stays negative, so every later booster
	/// is skipped.
	/// </summary>
	private void alreadySelectedBoosters(){
		List<BoosterTypeDef> selectedBoosterList = new List<BoosterTypeDef>();
		selectedBoosterList = SelectedBoosterUtil.GetSelectedBoosterFromLevelID(selectedLevelData.id);
		var gold = CYROTO.GoldStore.GetGoldLeft();
		foreach(BoosterTypeDef g in selectedBoosterList){
			int cost = BoosterManager.inst.GetCostFromBoosterType(g);
			gold -= cost;
			bool isUnlock = BoosterManager.inst.GetBooster(g) != null && BoosterManager.inst.GetBooster(g).UnlockBooster;
			if(isUnlock && gold >= 0){
				BoosterManager.inst.SetSelectedStartGameBooster(g);
			}
		}
	}

	public override void Init(string param) {
		base.Init(param);
		openFrom = param; 
	}

	/// <summary>
	/// Runs Start again so the popup is refilled after a login.
	/// </summary>
	public void LoginSuccess(string message){
		Start();
	}

	void UpdateCost(string param = "") {
	}

    //Method called by subscription from an event
    void DespawnPopup()    {
        PopupInSceneManager.inst.DespawnPopup(this);

        if (SceneManager.inst.currentSceneName == GameScene.GAMESCENE_NAME && GameScenes.GameSceneManager.inst != null && GameScenes.GameSceneManager.inst.HeartPanel != null) {
            GameScenes.GameSceneManager.inst.HeartPanel.HidePanel(false);
        }
    }

	/// <summary>
	/// Checks controls in a fixed priority: play, close, friend panel, then booster buttons. The
	/// first control that takes the input ends the call with true. No input is handled while the
	/// popup is being destroyed or a login is running.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		if (toDestroy) return false;
		if (LoginHelper.GetInstance().IsLoggingIn()) return false;

        if ((buttonPlay != null) && validClick && (buttonPlay.ProcessInput(pressed, hold, released, ray))) {

        if (UserItemHandler.GetInstance().Controller.Hearts > 0){

            validClick = false;
			// The current booster state is saved to the list before any gold is spent on the
			// selected boosters.
			BoosterManager.inst.SaveCurrentStarGameBoosterStatueToList();

			//booster from GoldStore
			SpendGoldToBuySelectedBooster();

			// Sends the play count before IncreaseLevelPlayCount below adds this attempt.
			AdsEventCenter.GetInstance().LastLevelRetryCount(userDataController.GetLevelPlayCount(selectedLevelData.id));

			// From another scene, the game scene loads with a 1.4 s delay and analytics marks a
			// repeat play if the count is above 0. Inside the game scene, the current scene is
			// reinitialized and the play always counts as a repeat. Both paths despawn after the
			// same 1.4 s.
			if (SceneManager.inst.currentSceneName != GameScene.GAMESCENE_NAME) {
				SceneManager.inst.LoadScene(1.4f, GameScene.GAMESCENE_NAME, false, true);

				AnalyticsHelper.getInstance().PlayLevel(
					selectedLevelData.id, 
					selectedLevelData.objective.ToString(), 
					selectedLevelData.scoreTarget[0], 
					userDataController.GetLevelPlayCount(selectedLevelData.id) > 0 ? true : false, 
					Analytics.ScreenType.MapScreen);
				Invoke("DespawnPopup", 1.4f);
			} else {
				AnalyticsHelper.getInstance().PlayLevel(
					selectedLevelData.id, 
					selectedLevelData.objective.ToString(), 
					selectedLevelData.scoreTarget[0], 
					true, 
					Analytics.ScreenType.GameScreen);
				SceneManager.inst.currentScene.GetComponent<BaseScene>().Init();
				Invoke("DespawnPopup", 1.4f);
            }
			
			AudioManager.inst.PlaySound(AudioManager.MENUPOPOUT);

            // One heart is spent only on this path, after the level start has been set in motion.
            UserItemHandler.GetInstance().Controller.UseHeart(1);

            userDataController.IncreaseLevelPlayCount(selectedLevelData.id);
			Debug.Log("Ticket :"+UserItemHandler.GetInstance().Controller.Hearts);
			
			}
			else{
            PopupInSceneManager.inst.DespawnPopup(this);
            PopupInSceneManager.inst.SpawnPopup(PopupType.HeartRefillPopup, "BriefPopup");
            }
			// Runs on both paths, so the selection is stored per level and restored by
			// alreadySelectedBoosters the next time this level is opened.
			SelectedBoosterUtil.SaveSelectedBooster(selectedLevelData.id, BoosterManager.inst.GetStartGameBooster());
			foreach(var b in BoosterManager.inst.GetStartGameBooster()){
				AnalyticsHelper.getInstance().GetItem(b.ToString());
			}
			return true;
        }

		if ((buttonClose != null) && (buttonClose.ProcessInput(pressed, hold, released, ray))) {
		    closePopup();
			return true;
		}

        if ((friendPanel != null) && friendPanel.ProcessInput(pressed, hold, released, ray)) {
            return true;
        }

		// A booster button reacts only when its booster exists and is unlocked; input over locked
		// boosters passes through and the method returns false.
		foreach (var button in gameBoosterButtonList) {
			bool isUnlock = BoosterManager.inst.GetBooster(button.BoosterType) !=null && BoosterManager.inst.GetBooster(button.BoosterType).UnlockBooster;
			if ((button != null)&& isUnlock  && (button.ProcessInput(pressed, hold, released, ray))) {
				AnalyticsHelper.getInstance().SelectItem(button.BoosterType.ToString());
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Polled from Update. Every Close message addressed to the briefing state closes the popup,
	/// and the queue is then cleared so each message is handled once.
	/// </summary>
	void CheckSceneStateMessage() {
		List<MessageData> toaster = SceneStateManager.GetMessageDataListFromDestination((int)SceneStateManager.SceneStateType.BriefingScene);
		if ((toaster != null) && (toaster.Count > 0)) {
			Utils.LogWarning("BriefPopup.CheckSceneStateMessage() MSG.Count: "+toaster.Count);

			foreach (MessageData msg in toaster) {
				if (msg.EventType == SceneStateManager.SceneEvent.Close) {
					Utils.LogWarning("BriefPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					closePopup();
				}
			}

			SceneStateManager.ClearMessageDataFromDestination((int)SceneStateManager.SceneStateType.BriefingScene);
		}
	}

	/// <summary>
	/// Restores the previous scene state. Closing from inside a game goes back to LevelSelect and
	/// sets ShouldShowAds; otherwise it re-enables the multitouch that Start turned off.
	/// </summary>
	void closePopup() {
		SceneStateManager.SwitchToPreviousScene();
		PopupInSceneManager.inst.DespawnPopup(this);
		if (isInGame) {
			SceneManager.inst.LoadScene("LevelSelect", true, true);
			Main.ShouldShowAds = true;
		} else {
			Input.multiTouchEnabled = true;
		}
		AudioManager.inst.PlaySound(AudioManager.MENUPOPOUT);
	}

	public override void Update() {
		base.Update();
		CheckSceneStateMessage();
	}

	//this method activates button with a delay in time. 
	public void ShowPlayButtonWithDelay(float delay){
		StartCoroutine(showPlayButtonWithDelay(delay));
	}
	/// <summary>
	/// Waits the given number of seconds and then initializes the play button.
	/// </summary>
	private IEnumerator showPlayButtonWithDelay(float delay){
	    yield return new WaitForSeconds(delay);
		
		buttonPlay.Initialize();
	}


    /// <summary>
    /// The clone is parented beside the template, with its scale relative to the template's. It
    /// keeps the template's z so its depth matches; only x and y come from the layout.
    /// </summary>
    void CloneObjectiveSprite(float posX, float posY, float scale, string spriteName)    {
        Transform objective = (Transform) Instantiate(objectiveSprite);
        objective.parent = objectiveSprite.parent;
        objective.localScale = objectiveSprite.localScale*scale;
        objective.localPosition = new Vector3(posX, posY, objectiveSprite.localPosition.z);
        objective.gameObject.SetActive(true);
        objective.gameObject.GetComponentInChildren<SwitchSprite>().ChangeSprite(spriteName);
    }
	/// <summary>
	/// The close button starts disabled. If the sequence event for the last unlocked node claims
	/// it, SequenceManager controls its display; otherwise it is enabled and initialized at once.
	/// </summary>
	private void showCloseButton(){
		buttonClose.EnableButton(false);
		buttonClose.Start();
        if(SequenceManager.IsAssetShouldPlayFromSequenceEvent(buttonClose.transform, "BriefPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId())){
			SequenceManager.SetDisplayForAsset(buttonClose.transform, "BriefPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
		}else{
			buttonClose.EnableButton(true);
			buttonClose.Initialize();
		}
	}
	/// <summary>
	/// Assigns booster types to the child ButtonBooster components in order, so there must be at
	/// least as many buttons as boosters. Extra buttons keep their type, and every button plays its
	/// initial animation.
	/// </summary>
	private void setupBoosterIcon(){
		gameBoosterButtonList = GetComponentsInChildren<ButtonBooster>().ToList();
		for(int i = 0;i<boosterList.Count;i++){
			BoosterTypeDef boosterType = boosterList[i];
			gameBoosterButtonList[i].BoosterType = boosterType;
			gameBoosterButtonList[i].SetupSprite();
		}
		foreach(var b in gameBoosterButtonList){
			b.PlayInitialAnimation();
		}
	}
	/// <summary>
	/// Matches each status to the first button with the same booster type; a status with no
	/// matching button is ignored.
	/// </summary>
	private void updateBoosterButtonGUI(List<BoosterStatus> boosterStatusList){
		foreach(BoosterStatus boosterStatus in boosterStatusList){

			ButtonBooster selectedBoosterButton = null;
			selectedBoosterButton = gameBoosterButtonList.FirstOrDefault(b => b.BoosterType == boosterStatus.BoosterType );

			if(selectedBoosterButton != null){
            	selectedBoosterButton.CurrentState = boosterStatus.CurrentState;
            	selectedBoosterButton.DisplayAnimationfromBoosterState();
			}
		}
		
	}

	/// <summary>
	/// Re-enables all boosters and reseeds the temporary gold from the real balance. The text
	/// counts from the real balance to the new temporary value.
	/// </summary>
	public void ResetAllSelectedBoosterAndGold() {
		BoosterManager.inst.EnableAllBooster();
		int currentGold = CYROTO.GoldStore.GetGoldLeft();
		BoosterManager.inst.SetupTemporaryGoldAndResetMinMaxLimit(currentGold);
		AnimationDriver.SetupRunningTextForTextCtrl(goldText.gameObject, currentGold, BoosterManager.inst.CurrentTemporaryGold);
	}

	/// <summary>
	/// A newly selected booster has its cost negated to spend it; any other state adds the cost
	/// back. Example: temporary gold 200, select a 50 booster: AddTemporaryGold(-50) leaves 150 and
	/// the text counts 200→150. If AddTemporaryGold returns false and the gold market is active,
	/// the booster is marked selected without a callback and the gold shop opens.
	/// </summary>
	private void triggerSelectedBoosterCallBack(BoosterStatus selectedBooster){
		Debug.Log("BriefPopup:TriggerSelectedBoosterCallBack Type: " + selectedBooster.BoosterType);
		int cost = BoosterManager.inst.GetCostFromBoosterType(selectedBooster.BoosterType);
		if(selectedBooster.CurrentState == BoosterState.Selected){// is selected
			cost *= -1;	
		}
		currentActualGold = BoosterManager.inst.CurrentTemporaryGold;
		if(BoosterManager.inst.AddTemporaryGold(cost)){
			Debug.Log("currentActualGold : " + currentActualGold);
			Debug.Log("Cost : " + cost);
			Debug.Log("CurrentTemporaryGold : " + BoosterManager.inst.CurrentTemporaryGold);
			AnimationDriver.SetupRunningTextForTextCtrl(goldText.gameObject, currentActualGold, BoosterManager.inst.CurrentTemporaryGold);
		}
		else{
			if (CYROTO.GoldStore.IsGoldMarketActive) {
				BoosterManager.inst.SetSelectedStartGameBoosterWithoutCallBack(selectedBooster.BoosterType);
				// Registered for each shop opening; onPurchaseSuccessCallback removes itself after
				// it runs once.
				GoldStoreManager.Instance.OnGoldAdded.AddListener(onPurchaseSuccessCallback);
            	PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup, PopupType.BriefPopup, delegate (string item) {
                    if (item != null) {
                        int purchasedGold = 0;
                        var currencyPacks = GoldStore.StoreAssets.GetCurrencyPacks().ToList();
                        foreach (var pack in currencyPacks) {
                            var marketItem = ((PurchaseWithMarket)pack.PurchaseType).MarketItem;
                            if (marketItem.ProductId == item) {
                                purchasedGold = pack.CurrencyAmount;
                                break;
                            } else if (item == "DEBUG_PURCHASE_PACKAGE") {
                                purchasedGold = 99;
                                break;
                            }
                        }
                        // goldDif is real gold not counted in the displayed value. Example: shown
                        // 30, bought 100, real balance 180 gives newGold 130 and goldDif 50, so
                        // temporary gold becomes 180 - 50 = 130 and the text counts 30→130.
                        int newGold = purchasedGold + currentActualGold;
                        int goldDif = CYROTO.GoldStore.GetGoldLeft() - newGold;
                        int oldTempGold = BoosterManager.inst.CurrentTemporaryGold;
                        int currentGold = CYROTO.GoldStore.GetGoldLeft();
                        Debug.Log("newGold :" + newGold);
                        Debug.Log("goldDif :" + goldDif);
                        Debug.Log("GetGoldLeft :" + currentGold);
                        Debug.Log("BoosterManager.inst.CurrentTemporaryGold :" + oldTempGold);
                        BoosterManager.inst.SetupTemporaryGoldAndResetMinMaxLimit(currentGold);
                        BoosterManager.inst.SetupTemporaryGoldOlny(currentGold - goldDif);
                        AnimationDriver.SetupRunningTextForTextCtrl(goldText.gameObject, currentActualGold, newGold);
                        currentActualGold = BoosterManager.inst.CurrentTemporaryGold;
                    } else {
                        Debug.Log("Close GoldShopPopup");
                    }
                });
			}
		}
	}

	/// <summary>
	/// Applies a completed purchase to the temporary gold in the same way as the shop popup
	/// callback.
	/// </summary>
	private void onPurchaseSuccessCallback(string productId, int amount)
    {
        int purchasedGold = 0;
        var currencyPacks = GoldStore.StoreAssets.GetCurrencyPacks().ToList();
        foreach (var pack in currencyPacks)
        {
            var marketItem = ((PurchaseWithMarket)pack.PurchaseType).MarketItem;
            if (marketItem.ProductId == productId)
            {
                purchasedGold = pack.CurrencyAmount;
                break;
            }
            else if (productId == "DEBUG_PURCHASE_PACKAGE") {
                purchasedGold = 10;
                break;
            }
        }

        // use the amount actually purchased
        purchasedGold = amount;

		AnalyticsHelper.getInstance().GetGold(productId, Analytics.ScreenType.MapScreen.ToString());
		// calculate goldKeptOutside that should be deducted to CurrentTemporaryGold
        int newGold = purchasedGold + currentActualGold;
        int goldDif = CYROTO.GoldStore.GetGoldLeft() - newGold;
        int oldTempGold = BoosterManager.inst.CurrentTemporaryGold;
        // Setup temporary gold and Max Min
        int currentGold = CYROTO.GoldStore.GetGoldLeft();
        Debug.Log("newGold :" + newGold);
        Debug.Log("goldDif :" + goldDif);
        Debug.Log("GetGoldLeft :" + currentGold);
        Debug.Log("BoosterManager.inst.CurrentTemporaryGold :" + oldTempGold);
        BoosterManager.inst.SetupTemporaryGoldAndResetMinMaxLimit(currentGold);

        // WARNING CurrentTemporaryGold = GetGoldLeft - EscapedGold
        BoosterManager.inst.SetupTemporaryGoldOlny(currentGold - goldDif);
        AnimationDriver.SetupRunningTextForTextCtrl(goldText.gameObject, currentActualGold, newGold);
        currentActualGold = BoosterManager.inst.CurrentTemporaryGold;
        GoldStoreManager.Instance.OnGoldAdded.RemoveListener(onPurchaseSuccessCallback);
    }


	private void triggerDeSelectedBoosterCallBack(){
		Debug.Log("BriefPopup:DeSelectedBoosterCallBack Type");
	}

	/// <summary>
	/// Passes every selected start-game booster to GoldBuyHelper, tagged with the brief screen for
	/// analytics.
	/// </summary>
	private void SpendGoldToBuySelectedBooster() {
		// Buy the selected start-game boosters with gold

		List<BoosterTypeDef> selectedBoosters = BoosterManager.inst.GetStartGameBooster();
		
		GoldBuyHelper.BuyInGameBooster(selectedBoosters.ToArray(), (purchaseSuccessful) => {
		}, Analytics.ScreenType.BriefScreen);
	}

}
