/*
 * Offers a failed level one more chance: buy a booster with gold, watch a rewarded video, or give
 * up. Init stores the game type, and Start uses it to pick texts, price and icon, where "Move"
 * selects the extra-moves booster and any other value the extra-time one. A half-speed countdown
 * runs only while the popup is active. Buying or a video reward pushes Resume to the game scene,
 * and closing opens the fail summary popup.
 */
using GameScenes;
using GameScenes.Utils.Board;
using UnityEngine;

public class FailConfirmPopup : FoldingPopup
{
	public Button2D ButtonAddMore;

	public Button2D ButtonClose;

	public Button2D ButtonWatchVideo;

	public Transform SandGlass;

	public TextCtrl TextDescription;

	public TextCtrl TextDescriptionAd;

	public TextCtrl TextTitle;

	public tk2dTextMesh TextCountDown;

	private bool isActive;

	[SerializeField]
	private SwitchSprite switchSpriteIcon;

	private float countDownTime = 10f;

	private string gameType = string.Empty;

	public override void Init(string param)
	{
		base.Init(param);
		// Kept for Start and ProcessInput; base.Init also stores it as param, which the close path
		// forwards to the fail summary popup.
		gameType = param;
	}

	public override void Start()
	{
		base.Start();
		GUIManager.inst.ShowObjectiveDisplayOnBlackOverlay(true);
		TextCountDown.text = string.Empty + (int)countDownTime;
		TextCountDown.Commit();
		// Price label nested inside the buy button; below it is filled with the cost of the
		// booster matching the game type.
		TextCtrl textCtrl = ((Component)ButtonAddMore.transform.FindChild("Anim/Sprite/Price")).GetComponent<TextCtrl>();
		toShow = true;
		if (gameType == "Move")
		{
			BoardManager currentBoardManager = GameSceneManager.CurrentBoardManager;
			// Bomb variant only when the constraint is positive and a time bomb is exploding: it
			// swaps in the mine icon and bomb texts, though buying still gets FiveMoreMove.
			bool flag = currentBoardManager.GameConstraint > 0f && currentBoardManager.IsTimeBombExploding();
			Transform transform = base.transform.Find("Anim/ContentGrp/Booster");
			Transform transform2 = base.transform.Find("Anim/ContentGrp/MineBoosterIcon");
			((Component)transform).gameObject.SetActive(!flag);
			((Component)transform2).gameObject.SetActive(flag);
			textCtrl.Text = BoosterManager.inst.GetCostFromBoosterType(BoosterTypeDef.FiveMoreMove).ToString();
			TextDescription.Text = ((!flag) ? Localization.T("FailConfirmationMoveType") : Localization.T("FailConfirmationBombType"));
			TextTitle.Text = ((!flag) ? Localization.T("FailConfirmationTitleMoveType") : Localization.T("FailConfirmationTitleBombType"));
			switchSpriteIcon.ChangeSprite(0);
		}
		else
		{
			textCtrl.Text = BoosterManager.inst.GetCostFromBoosterType(BoosterTypeDef.AddMoreTime).ToString();
			TextDescription.Text = Localization.T("FailConfirmationTimeType");
			TextTitle.Text = Localization.T("FailConfirmationTitleTimeType");
			switchSpriteIcon.ChangeSprite(1);
		}
		setupShowVideoButton();
		AchievementManager.SaveAchievementStatus();
	}

	private void setupShowVideoButton()
	{
		LevelData selectedLevelData = LevelDataManager.GetSelectedLevelData();
		// When no ad is ready, the video button stays hidden and the layout keeps its default
		// size.
		bool flag = VideoAdsController.GetInstance().IsVideoAdReady("FailConfirmPopup", selectedLevelData.id.ToString());
		Debug.Log("video ads available: " + flag);
		((Component)ButtonWatchVideo).gameObject.SetActive(flag);
		if (flag)
		{
			TextDescriptionAd.Text = ((gameType == "Move") ? Localization.T("AdsButtonFailConfirmMove") : Localization.T("AdsButtonFailConfirmTime"));
			Transform transform = ((Component)base.transform.Find("Anim/BgGrp")).transform;
			// Makes room for the video button: the background is stretched to a Y scale of 2.7 and
			// the content group moved to y = 83.
			transform.localScale = new Vector3(transform.localScale.x, 2.7f, 1f);
			Transform transform2 = ((Component)base.transform.Find("Anim/ContentGrp")).transform;
			transform2.localPosition = new Vector3(transform2.localPosition.x, 83f, transform2.localPosition.z);
		}
	}

	public override void Update()
	{
		base.Update();
		if (isActive)
		{
			// CeilToInt keeps the label from showing 0 early: with 0.4 remaining it still reads 1.
			TextCountDown.text = Mathf.CeilToInt(countDownTime).ToString();
			TextCountDown.Commit();
			if (countDownTime > 0f)
			{
				// Halving deltaTime makes the 10 units last about 20 real seconds; the value may
				// step slightly below zero on the last frame.
				countDownTime -= Time.deltaTime / 2f;
			}
			// Reaching zero only stops the sand glass animation; nothing here closes the popup.
			if (countDownTime <= 0f)
			{
				((Component)SandGlass).GetComponent<Animator>().SetBool("Stop", true);
			}
		}
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		// Once despawned, input is ignored while the closing animation plays, so the buttons
		// cannot fire twice.
		if (toDestroy)
		{
			return false;
		}
		if (ButtonAddMore != null && ButtonAddMore.ProcessInput(pressed, hold, released, ray))
		{
			// Defaults to moves and switches to extra time for any gameType other than "Move",
			// matching the price Start showed.
			BoosterTypeDef boosterType = BoosterTypeDef.FiveMoreMove;
			if (gameType == "Move")
			{
				AnalyticsHelper.getInstance().SelectItem(AnalyticsHelper.ItemType.AddMoves);
			}
			else
			{
				AnalyticsHelper.getInstance().SelectItem(AnalyticsHelper.ItemType.AddTime);
				boosterType = BoosterTypeDef.AddMoreTime;
			}
			Debug.LogWarning("Add more : " + boosterType);
			// The popup despawns only inside this callback and only on success, so a failed
			// purchase leaves it open.
			GoldBuyHelper.BuyInGameBooster(boosterType, delegate(bool purchaseSuccessful)
			{
				if (purchaseSuccessful)
				{
					if (gameType == "Move")
					{
						AnalyticsHelper.getInstance().GetItem(AnalyticsHelper.ItemType.AddMoves);
					}
					else
					{
						AnalyticsHelper.getInstance().GetItem(AnalyticsHelper.ItemType.AddTime);
					}
					GUIManager.inst.ShowObjectiveDisplayOnBlackOverlay(false);
					PopupInSceneManager.inst.DespawnPopup(this);
					MessageData messageData = new MessageData
					{
						To = (int)SceneManager.Scene.GameScene,
						From = 6,
						EventType = SceneEvent.Resume
					};
					// Resume continues the level with the bought moves or time; event 0 in
					// AfterFinishEvent is sent on any close.
					SceneManager.inst.PushMessageData(messageData);
					AudioManager.inst.PlaySound(3037);
				}
			}, Analytics.ScreenType.LevelEndScreen);
		}
		// The active check keeps the button hidden by setupShowVideoButton from reacting.
		if (ButtonWatchVideo.gameObject.activeInHierarchy && ButtonWatchVideo.ProcessInput(pressed, hold, released, ray))
		{
			// Attached before the ad is triggered; recieveRewardFromVideoAdCenter detaches it when
			// a reward arrives.
			VideoAdsController.GetInstance().OnRecieveReward.AddListener(recieveRewardFromVideoAdCenter);
			LevelData selectedLevelData = LevelDataManager.GetSelectedLevelData();
			VideoAdsController.GetInstance().TriggerVideoAds("FailConfirmPopup", selectedLevelData.id.ToString());
		}
		if (ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray))
		{
			AudioManager.inst.PlayBGM(BGM.LOSE);
			PopupInSceneManager.inst.DespawnPopup(this);
			SummaryFailPopup summaryFailPopup = (SummaryFailPopup)PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup, param);
			summaryFailPopup.ShowChartBoostAds();
		}
		return false;
	}

	public override void AfterFinishEvent()
	{
		MessageData messageData = new MessageData
		{
			To = (int)SceneManager.Scene.GameScene,
			From = 6,
			EventType = 0
		};
		SceneManager.inst.PushMessageData(messageData);
	}

	public override void DidBecomeActive()
	{
		base.DidBecomeActive();
		// Gates the countdown in Update, so it only advances between DidBecomeActive and
		// DidBecomeDeactive.
		isActive = true;
	}

	public override void DidBecomeDeactive()
	{
		base.DidBecomeDeactive();
		isActive = false;
	}

	private void recieveRewardFromVideoAdCenter(string reward)
	{
		Debug.LogWarning("HeartRefillPopup: recieveRewardFromVideoAdCenter Reward: " + reward);
		VideoAdsController.GetInstance().OnRecieveReward.RemoveListener(recieveRewardFromVideoAdCenter);
		// Only the "FiveMoreMove" reward resumes, whatever the game type; any other reward leaves
		// the popup open, though the ad view is still logged.
		if (reward == "FiveMoreMove")
		{
			GUIManager.inst.ShowObjectiveDisplayOnBlackOverlay(false);
			PopupInSceneManager.inst.DespawnPopup(this);
			MessageData messageData = new MessageData
			{
				To = (int)SceneManager.Scene.GameScene,
				From = 6,
				EventType = SceneEvent.Resume
			};
			SceneManager.inst.PushMessageData(messageData);
			AudioManager.inst.PlaySound(3037);
			StandardEventWrapper.GetInstance().MarketingAdsPresentComplete("fyber");
		}
		AnalyticsHelper.getInstance().ViewAdvertisement("FailConfirmPopup");
	}
}
