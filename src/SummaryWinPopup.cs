/*
 * Runs the level-won popup. Start fills in the title, counts the score text up from zero, sets the
 * star gauge and records whether the level's threeStars gold reward is still available; both
 * buttons start disabled. Each frame, Update follows the gold reward through its stages: the
 * reward animator reaching its Finish state, the gold icon flying to the gold panel, then the
 * reward being redeemed. showButton enables the buttons once isReadyToShowButton is set, either
 * straight away (zero stars, or three stars with no reward) or through
 * checkReadyToShowButtonOnFirstAndSecondStar.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static PPLSDK;

public class SummaryWinPopup : SnapCenterPopup {

	private const string REWARD_EVENT_NAME = "threeStars";
	private const string GOLDREWARD_FINISH_STATE = "Finish";
	private const float GOLDICON_MOVETIME = 0.7f;
	private const float GOLDICON_SCALE = 0.7f;
	private const float NEXTBUTTON_DELAY = 2f;
	
	public Button2D buttonRetry;
	public Button2D buttonNext;
	public Element HightScoreBadge;
	public float HighScoreDelay = 1;
	
	public TextMesh titleText;
	public tk2dTextMesh scoreText;
	
	public StarGauge starGauge;
	
	public Animator GoldRewardSequenceAnimator;
	public Animator GoldPanelAnimator;
	
	public Transform GoldIcon;
	public Transform GoldIndicator;
	public Transform GoldPanel;
	
	public TextCtrl GoldPanelText;
	
	public Transform[] DisplayAssetForEvent;
	
	private int currentScore;
	private int getStar;
	
	private bool isGoldSequenceIsAlreadyTrigger;
	private bool isGoldPanelTrigger;
	
	[HideInInspector] public bool isReadyToShowButton;
	private bool isRewardAvaliable;
	
	private int levelId;
	
	private int currentGold;
	
	private Transition goldBarTransition;
	
	private bool isDelayToShowNextButton;
	
	
	public override void Start(){
	
		base.Start();
		GameScenes.GameSceneManager.inst.HeartPanel.ShowPanel(false);
		friendPanel.ParentPopup = "SummaryWinPopup";
		// Pins the gold panel near the top-right corner, for example at (1030, 1845) on a
		// 1080x1920 screen with APP_SCALE 1.
		GoldPanelAnimator.transform.position = new Vector3(Screen.width - (50*Main.APP_SCALE), Screen.height - (75*Main.APP_SCALE), 0);
		
		LevelData currentLevel = null;
		currentLevel = LevelDataManager.GetSelectedLevelData();
		
		// A failure here is logged instead of ending Start at this point.
		try {
			titleText.text = Localization.T("Level").ToUpper() + " " + currentLevel.id;
			AnimationDriver.SetupRunningText(scoreText.gameObject, 0, GameScenes.GameSceneManager.Score, 1f, "#,0");
			starGauge.Init(currentLevel.scoreTarget.ToArray());
			
			// getStar must be set before setupGoldRewardInterface, which makes the buttons ready
			// at once when it is zero.
			getStar = starGauge.WinPopupSetStar(GameScenes.GameSceneManager.Score);
			
			setupGoldRewardInterface(currentLevel.id);
			
			// The badge appears only when the score is strictly higher than the stored high score.
			if (GameScenes.GameSceneManager.Score > GameScenes.GameSceneManager.CurrentHiScore) {
				StartCoroutine(waitToShowHighScoreBadge(HighScoreDelay));
			}
		} catch(Exception e) {
			Debug.LogError(e);
		}

		if(friendPanel != null) {
			friendPanel.SetLevelId(currentLevel.id);
		}
		
		toShow = true;
		
		buttonNext.EnableButton(false);
		buttonRetry.EnableButton(false);
		
		AchievementManager.SaveAchievementStatus();

	}
	
	/// <summary>
	/// The flag is cleared before the heart is added, so each request gives exactly one heart.
	/// </summary>
	public void CheckAndReturnHeart() {
		if(GameSetting.inst.ReturnHeart == true) {
			GameSetting.inst.ReturnHeart = false;
			UserItemHandler.GetInstance().Controller.AddHeart(1);
		}
	}
	
	/// <summary>
	/// Starts the reward flow through giveReward and reports whether the score reached three stars.
	/// </summary>
	public bool CheckCanGetGoldReward() {
		bool isGet3Star = starGauge.IsGet3Star(GameScenes.GameSceneManager.Score);
		giveReward(isGet3Star);
		return isGet3Star;
	}
	
	public override void Update() {
		
		base.Update();
		
		// Strips the separators that the "#,0" format adds, so "12,345", "12.345" and "12 345" all
		// parse as 12345.
		int currentScorefromText = int.Parse(scoreText.text.Replace(",", string.Empty).Replace(".", string.Empty).Replace(" ", string.Empty));
		
		if(currentScorefromText != currentScore) {
			currentScore = currentScorefromText;
		}
		
		checkGoldRewardSequenceState();
		checkGoldFlyingEventDone();
		
		showButton();
	}

	/// <summary>
	/// Nothing is handled while a login is in progress. Otherwise the first control that takes the
	/// input wins, checked in this order: Next, Retry, friend panel.
	/// </summary>
	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		
		if (toDestroy == true) return false;
		
		if (LoginHelper.GetInstance().IsLoggingIn()) { return false; }
		
		if(buttonNext != null) {
			if(buttonNext.ProcessInput(pressed, hold, released, ray) == true) {
				SceneManager.inst.LoadScene("LevelSelect", true, true);
				return true;
			}
		}
		if (buttonRetry != null) {
			if (buttonRetry.ProcessInput(pressed, hold, released, ray) == true) {
				AudioManager.inst.FadeOutBGM();
				PopupInSceneManager.inst.DespawnPopup(this);
				PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup, "RetryInstant", null);
				GUIManager.inst.ForceHourGlassToIdle(100f);
				
				return true;
			}
		}
		if (friendPanel != null) {
			if (friendPanel.ProcessInput(pressed, hold, released, ray) == true) {
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Re-runs all of Start, which disables both buttons again and rebuilds the displayed data.
	/// </summary>
	public void LoginSucccess(string param) {
		Start();
	}
	
	private IEnumerator waitToShowHighScoreBadge(float delay) {
		yield return new WaitForSeconds(delay);
		HightScoreBadge.Initialize();
	}
	
	private void setupGoldRewardInterface(int currentLevelId) {
		
		levelId = currentLevelId;
		
		currentGold = GoldStore.GetGoldLeft();
		
		if (getStar == 0) {
			isReadyToShowButton = true;;
		}
		
		// Availability is looked up for this level under the threeStars event. With no reward, the
		// gold indicator is hidden.
		isRewardAvaliable = GoldStore.RewardManager.IsRewardAvailable(REWARD_EVENT_NAME, levelId);
		
		if (isRewardAvaliable == false) {
			GoldIndicator.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Does nothing below three stars. With a reward pending, the buttons wait for the reward flow;
	/// otherwise they are made ready at once.
	/// </summary>
	private void giveReward(bool isGet3Star) {
		if (isGet3Star == false) {
			return;
		}
		
		if (isRewardAvaliable == true) {
			playRewardSequence();
			GoldIndicator.gameObject.SetActive(false);
			isReadyToShowButton = false;
		} else {
			isReadyToShowButton = true;
		}
	}
	
	private void playRewardSequence() {
		// The flag stops repeated calls from retriggering Show; checkGoldRewardSequenceState uses
		// it to know a sequence is running.
		if (isGoldSequenceIsAlreadyTrigger == false) {
			isGoldSequenceIsAlreadyTrigger = true;
			GoldRewardSequenceAnimator.SetTrigger("Show");
		}
	}
	
	private void checkGoldRewardSequenceState() {
		
		if(isGoldSequenceIsAlreadyTrigger == false) {
			return;
		}
		
		if(GoldRewardSequenceAnimator != null) {
			// On reaching Finish, the panel first shows the gold held before the reward, the flag
			// is cleared so this block runs once, and the icon flies to the panel over 0.7 s while
			// shrinking to 0.7 scale.
			if (GoldRewardSequenceAnimator.GetCurrentAnimatorStateInfo(0).IsName(GOLDREWARD_FINISH_STATE)) {
				GoldPanelText.Text = currentGold.ToString();
				isGoldPanelTrigger = true;
				GoldPanelAnimator.SetTrigger("Show");
				isGoldSequenceIsAlreadyTrigger = false;
				
				Transition goldIconTransition = GoldIcon.gameObject.GetComponent<Transition>();
				goldBarTransition = goldIconTransition;
				
				AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(goldIconTransition, 
				new Vector3(GoldPanel.position.x,GoldPanel.position.y,-0.1f), 
				new Vector3(GOLDICON_SCALE,GOLDICON_SCALE,1), GOLDICON_MOVETIME,
				new MathUtils.EaseEquation(MathUtils.EaseOutSine),
				new MathUtils.EaseEquation(MathUtils.EaseInSine), null);
			}
		}
	}
	
	private void checkGoldFlyingEventDone() {
		
		if(isGoldPanelTrigger == false) {
			return;
		}
		if (goldBarTransition == null) {
			return;
		}
		
		// The reward is redeemed only after the flight stops. For example, 120 gold plus a
		// redeemed 50 shows 170 with the Plus animation.
		if(AnimationDriver.IsMoving(goldBarTransition) == false) {
			GoldIcon.gameObject.SetActive(false);
			int amount = PPLSDK.GoldStore.RewardManager.RedeemReward(REWARD_EVENT_NAME, levelId);
			currentGold += amount;
			GoldPanelText.Text = currentGold.ToString();
			GoldPanelAnimator.SetTrigger("Plus");
			isGoldPanelTrigger = false;
			isGoldSequenceIsAlreadyTrigger = false;
		}
	}
	/// <summary>
	/// For example, with getStar 2, a call with 1 does nothing and a call with 2 readies the
	/// buttons.
	/// </summary>
	public void checkReadyToShowButtonOnFirstAndSecondStar(int number) {
		if(number == getStar) {
			isReadyToShowButton = true;
		}
	}
	/// <summary>
	/// Called every frame, but each branch clears the ready flag, so it acts once per readiness.
	/// Retry is handed to SequenceManager when a sequence event claims it. Next waits
	/// NEXTBUTTON_DELAY seconds when the friend panel starts its sequence.
	/// </summary>
	public void showButton() {
		if(isReadyToShowButton == false) {
			return;
		}
		
		if(SequenceManager.IsAssetShouldPlayFromSequenceEvent(buttonRetry.transform, "SummaryWinPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false))) {
			SequenceManager.SetDisplayForAsset(buttonRetry.transform, "SummaryWinPopup", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
		} else {
			buttonRetry.EnableButton(true);
			buttonRetry.Initialize();
		}
 		
		if(friendPanel.StartShowFacebookForSequence() == false) {
			isReadyToShowButton = false;
			buttonNext.EnableButton(true);
			buttonNext.Initialize();
		} else {
			isReadyToShowButton = false;
			isDelayToShowNextButton = true;
			StartCoroutine(startShowNextButton());
		}
		
		CheckAndReturnHeart();
	}
	
	private IEnumerator startShowNextButton() {
		yield return new WaitForSeconds(NEXTBUTTON_DELAY);
		isReadyToShowButton = false;
		buttonNext.EnableButton(true);
		buttonNext.Initialize();
	}
	
}
