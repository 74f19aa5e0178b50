/*
 * Runs the in-game HUD. It manages a main panel (score gauge, time or move bar, objective
 * counters) and a booster panel, and lays both out for landscape or portrait. Each running frame,
 * Update reads GameSceneManager's static score, constraint and target values against the selected
 * level data and writes them into cached text, bar and animator objects. Touches are routed first
 * to the pause button and then to the booster buttons. Panel fly-in and fly-out go through
 * Animator integer parameters set inside coroutines. Start must run first, because it caches every
 * child component the other methods use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameScenes;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Reached by other scripts through the static inst field, which Start sets.
/// </summary>
public class GUIManager : MonoBehaviour
{
	/// <summary>
	/// Starts as FlyOut in Start. After that, only CheckTransitionIsAvaliableForMainState changes
	/// it, and only once mainGUIAnim has actually entered a transition.
	/// </summary>
	public GUIMainState MainGUIMainState { get; private set; }

	public GUIMainState BoosterGUIMainState { get; private set; }

	public GUISubState MainGUISubState { get; private set; }

	public GUISubState BoosterGUISubState { get; private set; }

	[SerializeField] private Transform mainGUI;
	[SerializeField] private Transform boosterGUI;
	[SerializeField] private Transform HourGlassObj;
	[SerializeField] private Transform TimeCountGauge;
	[SerializeField] private Transform GoldIdolIcon;
	[SerializeField] private Transform DiamondIdolIcon;
	[SerializeField] private Button2D ButtonPause;
	[SerializeField] private ObjectiveDisplay objDisplayGrp;
	[SerializeField] private Transform BoosterLandscapeBg;
	[SerializeField] private RuntimeAnimatorController BarLeftAnimCtrl;
    [SerializeField] private RuntimeAnimatorController BarTopAnimCtrl;
	[SerializeField] private RuntimeAnimatorController BarBottomAnimCtrl;

	[HideInInspector]
	public ChartBoostController ChartBoost;

	private Animator hourglassAnim;
	private Animator timebarAnim;
	private TextCtrl scoreText;
	private TextCtrl timerText;
	private Transition noMoveTrans;
	private bool isPlayingReset;
	private SpriteRenderer timeBar;
	private SpriteRenderer scoreBar;
	private bool timeTick;
	/// <summary>
	/// In move levels, the lowest move count seen so far, seeded from objConfig in Start.
	/// CheckBlinkingBarByMove compares against it to decide when the bar blinks.
	/// </summary>
	private int currentMove;
	private Transition bar;
	private List<TextCtrl> TextCounterList;
	private List<Animator> ObjAnimatorList;
	/// <summary>
	/// Assigned in Start. SetShowGUI also goes through it rather than through this.
	/// </summary>
	public static GUIManager inst;
	private bool isPlayingBonus;
	private StarGauge starGauge;
	private List<SwitchSprite> ObjSpriteList;
	private Animator boosterGUIAnim;
	private Animator _topGuiGuage1;
	private List<BoosterTypeDef> gameplayBoosterList;
	private List<ButtonBooster> gameBoosterButtonList;
	private TALRORALevelData selectedLevelData;
	/// <summary>
	/// Remaining count currently shown for each DestroyCube or DefeatBoss target.
	/// UpdateTargetPanelNumber animates a counter whenever this differs from the matching entry in
	/// showTargetCubeDecuctList.
	/// </summary>
	private List<int> showTargetCubeCountList;
	/// <summary>
	/// Remaining count each target counter should move toward, written by
	/// PlayTargetCubeRunnintText. Cleared in UpdateBoosterDataAndGui and appended to in
	/// SetupDisplayTargetPanelNumber, so that setup must run before any index is written.
	/// </summary>
	private List<int> showTargetCubeDecuctList;
	private bool isDisableBoosterButton;
	private bool isIdolBoosterActive;
	private int collectStateHash;
	private bool isAdShow;
	/// <summary>
	/// Last IdleState sent by PlayHourGlassBehaviorWithRemainTime, so the animator parameter is
	/// only written when the band changes.
	/// </summary>
	private int currentHourGlassIdleState;
	private bool isTimeLevel;
	private Animator mainGUIAnim;
	[HideInInspector]
	public bool IsBoosterAimReady = true;
	/// <summary>
	/// Fraction of the time or move bar as drawn. Update eases it upward and snaps it downward; the
	/// time-attack clock and the bonus coroutine both read it.
	/// </summary>
	private float lastBarpercent = 1;

    private Transform Layout_Bar;
    private Transform Layout_StarGauge;
    private Transform Layout_ObjectiveDisplay;
    private Transform Layout_ButtonPause;

    /// <summary>
    /// Screen anchors used by SetLocalPosition. Each one resolves to 0, half or all of the screen
    /// width and height, expressed in the parent's local units.
    /// </summary>
    private enum AnchorPoint
    {
        TOPLEFT,
        TOP,
        TOPRIGHT,
        MIDLEFT,
        MID,
        MIDRIGHT,
        BOTLEFT,
        BOT,
        BOTRIGHT
    }

    public bool SwitchIceBlender { get; set; }

	/// <summary>
	/// The order matters: selectedLevelData and timebarAnim must be set before setupBar and
	/// UpdateBoosterDataAndGui read them. The Layout_ transforms are assigned last, so UpdateLayout
	/// cannot run before Start finishes.
	/// </summary>
	private void Start()
	{
		inst = this;
		MainGUIMainState = GUIMainState.FlyOut;
		BoosterGUIMainState = GUIMainState.FlyOut;
		selectedLevelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
		mainGUIAnim = mainGUI.FindChild("Anim").GetComponent<Animator>();
		boosterGUIAnim = boosterGUI.FindChild("Anim").GetComponent<Animator>();
		hourglassAnim = HourGlassObj.FindChild("Anim").GetComponent<Animator>();
		timebarAnim = TimeCountGauge.FindChild("Anim").GetComponent<Animator>();
		scoreText = mainGUI.FindChild("Anim/StarGauge/Text").GetComponent<TextCtrl>();
		setupBar();

		starGauge = mainGUI.FindChild("Anim/StarGauge/StarGrp").GetComponent<StarGauge>();
		// Update divides by scoreTarget[2], so a level needs at least three score targets.
		starGauge.Init(selectedLevelData.scoreTarget.ToArray());
		objDisplayGrp.Init();
		TextCounterList = objDisplayGrp.TextCounterList;
		ObjAnimatorList = objDisplayGrp.ObjAnimatorList;
		ObjSpriteList = objDisplayGrp.ObjSpriteList;
		// In other constraint types currentMove stays 0, and CheckBlinkingBarByMove is only
		// reached for Move levels.
		if (selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.Move)
		{
			currentMove = selectedLevelData.objConfig;
		}

		collectStateHash = Animator.StringToHash("Collected");
		UpdateBoosterDataAndGui();
		isTimeLevel = selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack;
		setupAnimatorForBar();
        
        Layout_Bar = mainGUI.FindChild("Anim/Bar");
        Layout_StarGauge = mainGUI.FindChild("Anim/StarGauge");
        Layout_ObjectiveDisplay = objDisplayGrp.transform;
        Layout_ButtonPause = ButtonPause.transform;
    }

    /// <summary>
    /// Moves both panel roots to the origin and swaps their animator controllers for the
    /// orientation: main bar on the left and boosters on top in landscape, main bar on top and
    /// boosters at the bottom in portrait. It then anchors each element to a screen corner.
    /// </summary>
    public void UpdateLayout()
    {
        mainGUI.position = new Vector3(0, 0, mainGUI.position.z);
        boosterGUI.position = new Vector3(0, 0, boosterGUI.position.z);
        mainGUI.localScale = Vector3.one;

		// Replacing runtimeAnimatorController resets parameters, so MainState is read first and
		// written back to both animators. This treats the booster panel's state as the state of
		// both panels.
		int currentMainState = boosterGUIAnim.GetInteger ("MainState");

		boosterGUIAnim.runtimeAnimatorController = Main.IsLandscape () ? BarTopAnimCtrl : BarBottomAnimCtrl;
		mainGUIAnim.runtimeAnimatorController = Main.IsLandscape () ? BarLeftAnimCtrl : BarTopAnimCtrl;

		boosterGUIAnim.SetInteger ("MainState", currentMainState);
		mainGUIAnim.SetInteger ("MainState", currentMainState);


        if (Main.IsLandscape())
        {

            SetLocalScale(Layout_Bar, 1f);
            SetLocalPosition(Layout_Bar, AnchorPoint.TOPLEFT, -7f, -132f);

            SetLocalScale(Layout_StarGauge, 1f);
            SetLocalPosition(Layout_StarGauge, AnchorPoint.TOPLEFT, 137f, -15f);

            SetLocalScale(Layout_ObjectiveDisplay, 0.8f);
            SetLocalPosition(Layout_ObjectiveDisplay, AnchorPoint.TOPLEFT, 270f, -295f);

            SetLocalScale(boosterGUI, 0.47f);
            SetLocalPosition(boosterGUI, AnchorPoint.TOPRIGHT, -452.6f, -63.95f);
            SetupBoosterLayout(108f, 695f, true);

            // Landscape keeps the pause button at 1.2 regardless of Main.UI_COMPENSATE_RATIO;
            // portrait divides by it.
            SetLocalScale(Layout_ButtonPause, 1.2f, true);
            SetLocalPosition(Layout_ButtonPause, AnchorPoint.BOTLEFT, 50, 50);
        }
        else
        {
            SetLocalScale(Layout_Bar, 1f);
            SetLocalPosition(Layout_Bar, AnchorPoint.TOPLEFT, 0f, 0f);

            SetLocalScale(Layout_StarGauge, 1f);
            SetLocalPosition(Layout_StarGauge, AnchorPoint.TOP, -40f, 0f);

            SetLocalScale(Layout_ObjectiveDisplay, 1f);
            SetLocalPosition(Layout_ObjectiveDisplay, AnchorPoint.TOPRIGHT, 0f, 0f);

            SetLocalScale(boosterGUI, 1f);
            SetLocalPosition(boosterGUI, AnchorPoint.BOTLEFT, 0f, 0f);
            SetupBoosterLayout(108f, 528f, false);

            SetLocalScale(Layout_ButtonPause, 1.2f);
            SetLocalPosition(Layout_ButtonPause, AnchorPoint.BOTRIGHT, -60, 60);
        }
    }

    /// <summary>
    /// Spreads the first four children of the booster "Anim" node evenly from start to end with
    /// step (end-start)/3. Portrait gives (528-108)/3 = 140, so x = 108, 248, 388, 528. Landscape
    /// gives about 195.67, so x = 108, 303.67, 499.33, 695. Needs at least four children, each with
    /// an "Anim/ButtonInfo" child.
    /// </summary>
    private void SetupBoosterLayout(float start, float end, bool isLandScape)
    {
        BoosterLandscapeBg.gameObject.SetActive(isLandScape);
		float step = (end - start) / 3;
        for (int i = 0; i < 4; i++)
        {
            Transform t = boosterGUI.FindChild("Anim").GetChild(i);
            t.localPosition = new Vector3(start + step * i, t.localPosition.y, t.localPosition.z);

            Transform buttonInfo = t.FindChild("Anim/ButtonInfo");
            buttonInfo.localPosition = isLandScape? new Vector3(-25, -60, buttonInfo.localPosition.z) : new Vector3(-25, -40, buttonInfo.localPosition.z);
        }
    }

    /// <summary>
    /// Treats the parent's local origin as the screen's bottom-left corner and divides screen
    /// pixels by the parent's world scale to get local units. Example: height 1920, parent
    /// lossyScale.y 2, TOPLEFT, offsetY -132, ratio 1 gives y = 960 - 132 = 828. Offsets are also
    /// divided by the ratio. Z is kept.
    /// </summary>
    private void SetLocalPosition(Transform t, AnchorPoint anchor, float offsetX, float offsetY)
    {
        Vector2 anchorPos = Vector2.zero;
        switch (anchor)
        {
            case AnchorPoint.TOPLEFT:
                anchorPos.x = 0;
                anchorPos.y = Screen.height / t.parent.lossyScale.y;
                break;
            case AnchorPoint.TOP:
                anchorPos.x = Screen.width / t.parent.lossyScale.x / 2;
                anchorPos.y = Screen.height / t.parent.lossyScale.y;
                break;
            case AnchorPoint.TOPRIGHT:
                anchorPos.x = Screen.width / t.parent.lossyScale.x;
                anchorPos.y = Screen.height / t.parent.lossyScale.y;
                break;
            case AnchorPoint.MIDLEFT:
                anchorPos.x = 0;
                anchorPos.y = Screen.height / t.parent.lossyScale.y / 2;
                break;
            case AnchorPoint.MID:
                anchorPos.x = Screen.width / t.parent.lossyScale.x / 2;
                anchorPos.y = Screen.height / t.parent.lossyScale.y / 2;
                break;
            case AnchorPoint.MIDRIGHT:
                anchorPos.x = Screen.width / t.parent.lossyScale.x;
                anchorPos.y = Screen.height / t.parent.lossyScale.y / 2;
                break;
            case AnchorPoint.BOTLEFT:
                anchorPos.x = 0;
                anchorPos.y = 0;
                break;
            case AnchorPoint.BOT:
                anchorPos.x = Screen.width / t.parent.lossyScale.x / 2;
                anchorPos.y = 0;
                break;
            case AnchorPoint.BOTRIGHT:
                anchorPos.x = Screen.width / t.parent.lossyScale.x;
                anchorPos.y = 0;
                break;
        }

        t.localPosition = new Vector3(anchorPos.x + offsetX / Main.UI_COMPENSATE_RATIO, 
            anchorPos.y + offsetY / Main.UI_COMPENSATE_RATIO, t.localPosition.z);
    }

    /// <summary>
    /// Z scale is always forced to 1. X and Y are divided by Main.UI_COMPENSATE_RATIO unless
    /// ignoreCompensate is set.
    /// </summary>
    private void SetLocalScale(Transform t, float scale, bool ignoreCompensate = false)
    {
        if (ignoreCompensate)
        {
            t.localScale = new Vector3(scale, scale, 1);
        }
        else{
            t.localScale = new Vector3(scale / Main.UI_COMPENSATE_RATIO, scale / Main.UI_COMPENSATE_RATIO, 1);
        }
    }

    private void Update()
	{

        // Layout is refreshed even while the game is not running; everything below is skipped
        // until GameSceneManager.IsRunning.
        if (Main.doUpdateLayout)
        {
            UpdateLayout();
        }

        if (!GameSceneManager.IsRunning)
		{
			return;
		}

		if (scoreText != null)
		{
			// "N0" prints the score with the current culture's group separators and no decimals.
			// The star gauge receives the raw score, not a fraction.
			scoreText.Text = GameSceneManager.Score.ToString("N0");
			float barPercent = GameSceneManager.Score / (float)selectedLevelData.scoreTarget[2];
			if (barPercent > 1)
			{
				barPercent = 1;
			}

			starGauge.SetPercent(GameSceneManager.Score);
		}

		if (timerText != null)
		{
			float percent = 0f;
			percent = GameSceneManager.GameConstraint / selectedLevelData.objConfig;
			if (selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack
				&& GameSceneManager.GameConstraint >= 0)
			{
				// The clock is derived from the eased bar rather than from GameConstraint, so it
				// agrees with the bar while it refills. Example: objConfig 60 and lastBarpercent
				// 0.5 give 30 seconds, shown as "00:30".
				float seconds = Mathf.Ceil (lastBarpercent * selectedLevelData.objConfig);
				// Any remaining value at or below 0.2 is shown as zero.
				if (GameSceneManager.GameConstraint <= 0.2f) {
					seconds = 0;
				}
				// The bar is clamped to 1, so time above the limit falls back to the raw
				// constraint. Example: 90 with objConfig 60 gives "01:30".
				if (GameSceneManager.GameConstraint > selectedLevelData.objConfig)
				{
					seconds = Mathf.Ceil(GameSceneManager.GameConstraint);
				}
				if (seconds <= 0)
				{
					seconds = 0;
				}
				float minutes = seconds / 60;
				if (!isPlayingBonus)
				{
					timerText.Text = string.Format("{0:00}:{1:00}", (int)minutes, (int)(seconds % 60));
				}

				// timeTick turns true once five seconds or fewer are shown, and nothing in this
				// class sets it back.
				if (seconds <= 5 && !timeTick)
				{
					timeTick = true;
				}
			}
			else if (selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.Move)
			{
				// The text rounds up, but the blink check uses the truncated count.
				int moves = (int)GameSceneManager.GameConstraint;
				if (!isPlayingBonus)
				{
					timerText.Text = Mathf.Ceil(GameSceneManager.GameConstraint).ToString();
				}

				CheckBlinkingBarByMove(moves);
			}

			if (GameSceneManager.inst != null && selectedLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation)
			{
				percent = GameSceneManager.GameConstraint / selectedLevelData.objConfig;
			}

			if (percent > 1)
			{
				percent = 1;
			}

			// The bar rises at one full bar per second and drops at once. Example: percent 1,
			// lastBarpercent 0.4, deltaTime 0.02 gives 0.42 this frame.
			if (lastBarpercent < percent)
			{
				lastBarpercent += 1 * Time.deltaTime;
			}
			else 
			{
				lastBarpercent = percent;
			}
			// 235 is the bar's full travel in local x, so a fraction of 0.5 places it at 117.5.
			float pullTo = 235 * lastBarpercent;
			timeBar.transform.localPosition = new Vector3(pullTo, timeBar.transform.localPosition.y, timeBar.transform.localPosition.z);
		}

		// Jelly levels use only counter 0. Its check mark is shown at zero and cleared again if
		// the count rises.
		if (selectedLevelData.objective == TALRORALevelData.OBJECTIVE.CollectJelly)
		{
			int jellyCount = GameSceneManager.JellyCount;
			TextCounterList[0].Text = string.Empty + jellyCount;
			if (jellyCount == 0)
			{
				ObjAnimatorList[0].SetBool("AnimateCheckMark", true);
			}
			else if (ObjAnimatorList[0].GetBool("AnimateCheckMark"))
			{
				ObjAnimatorList[0].SetBool("AnimateCheckMark", false);
			}
		}
		else if (selectedLevelData.objective == TALRORALevelData.OBJECTIVE.ReachScore)
		{
			for (int i = 0; i < GameSceneManager.GameTarget.Count; i++)
			{
				// Shown as collected/target, for example "3/10".
				TextCounterList[i].Text = string.Empty + GameSceneManager.GameTarget[i] + "/" +
				                          selectedLevelData.targetNumber[i];
			}
		}
		else if (selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom)
		{
			for (int i = 0; i < GameSceneManager.GameTarget.Count; i++)
			{
				// Remaining count is clamped at 0 so that overshooting targets never show
				// negatives.
				int number = selectedLevelData.targetNumber[i] - GameSceneManager.GameTarget[i];
				if (number < 0)
				{
					number = 0;
				}

				TextCounterList[i].Text = number.ToString();
			}
		}

		UpdateTargetPanelNumber();
		// After PlayNoMove, the next running frame pushes one GameScene-to-GameScene message with
		// EventType 1, then clears the flag so it is sent only once.
		if (isPlayingReset && noMoveTrans == null)
		{
			MessageData p_data = new MessageData
			{
				To = (int)SceneManager.Scene.GameScene,
				From = (int)SceneManager.Scene.GameScene,
				EventType = 1
			};
			SceneManager.inst.PushMessageData(p_data);
			isPlayingReset = false;
		}
	}

	/// <summary>
	/// Rebuilds the booster bindings for the level's objective and registers updateBoosterButtonGUI
	/// as BoosterManager's status callback. It also empties both target-count lists, so
	/// SetupDisplayTargetPanelNumber has to run afterwards.
	/// </summary>
	public void UpdateBoosterDataAndGui()
	{
		gameBoosterButtonList = new List<ButtonBooster>();
		gameplayBoosterList = new List<BoosterTypeDef>();
		
		BoosterManager.inst.ReloadAllBoosterStatus();

		gameplayBoosterList = BoosterManager.inst.GetAvaliableBoosterTypeFromLevelType(selectedLevelData.objective);
		BoosterManager.inst.CreateBoosterStatusList(gameplayBoosterList);
		BoosterManager.inst.SetupBoosterGuiUpdater(updateBoosterButtonGUI);
		setupBoosterIcon();
		showTargetCubeCountList = new List<int>();
		showTargetCubeDecuctList = new List<int>();
	}

	public void PlayNoMove()
	{
		isPlayingReset = true;
	}

	public void DisplayMoveCountInGuage1 ()
	{
		if (timerText != null)
		{
			if (selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.Move)
			{
				timerText.Text = Mathf.Ceil(GameSceneManager.GameConstraint).ToString();
			}
		}
	}

	public void UnSelectAllBooster()
	{
		BoosterManager.inst.EnableAllBooster();
	}

	public void ResetDefaultValue()
	{
		isDisableBoosterButton = false;
		
		foreach (var buttonBooster in gameBoosterButtonList)
		{
			buttonBooster.ResetBoosterButtonDefaultValue();
		}
	}

	public void ResetStarGaugeVariables()
	{
		starGauge.ResetVariables();
	}

	/// <summary>
	/// Returns true when a booster or tutorial button consumed the input. A pause press does not
	/// return early, so the same input still reaches the booster loops. Nothing is handled while a
	/// tutorial is on or isAdShow is set.
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (TutorialManager.inst.IsOn() || isAdShow)
		{
			return false;
		}

		if (ButtonPause != null && ButtonPause.ProcessInput(pressed, hold, released, ray))
		{
			if (!isDisableBoosterButton)
			{
				UnSelectAllBooster();
			}
			AnalyticsHelper.getInstance().VisitPauseScreenAds();
			if (PopupInSceneManager.inst.CheckIsGameCanPause("OptionPopup"))
			{
				GameSceneManager.inst.Pause();
				Debug.LogWarning("GUIMANAGER:PAUSE");
				// string.Concat turns each element into text, giving a value such as
				// "120|80|False" for the popup.
				object[] parmList = new object[5]
				{
					ButtonPause.transform.position.x.ToString(),
					"|",
					ButtonPause.transform.position.y.ToString(),
					"|",
					isAdShow
				};
				string param = string.Concat(parmList);
				PopupInSceneManager.inst.SpawnSpecialPopup("OptionPopup", param);
				BasePopup popupByType = PopupInSceneManager.inst.GetPopupByType(PopupType.OptionPopup);
				if (popupByType != null && popupByType is OptionInGamePopup)
				{
					((OptionInGamePopup)popupByType).SetupChartboostCallBack();
				}
			}
		}

		bool isBoosterGuiProcessInput = false;
		// Tutorial buttons of unlocked boosters get first claim on the input.
		foreach (var buttonBooster in gameBoosterButtonList)
		{
			var isUnlockBooster = BoosterManager.inst.GetBooster(buttonBooster.BoosterType) != null &&
			                      BoosterManager.inst.GetBooster(buttonBooster.BoosterType).UnlockBooster;
			if (buttonBooster.ButtonTutorial != null && isUnlockBooster)
			{
				if (buttonBooster.ProcessInputTutorialButton(pressed, hold, released, ray))
				{
					isBoosterGuiProcessInput = true;
					return true;
				}
			}
		}

		// Regular booster buttons are skipped while the board reports a held cube.
		if (!isBoosterGuiProcessInput && !GameSceneManager.boardManager.IsHoldingCubeExist())
		{
			foreach (var buttonBooster in gameBoosterButtonList)
			{
				var isUnlockBooster = BoosterManager.inst.GetBooster(buttonBooster.BoosterType) != null &&
				                      BoosterManager.inst.GetBooster(buttonBooster.BoosterType).UnlockBooster;
				if (buttonBooster != null && isUnlockBooster)
				{
					if (buttonBooster.ProcessInput(pressed, hold, released, ray))
					{
						return true;
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Unlike the pause path in ProcessInput, this always unselects boosters, omits the ad flag
	/// from the parameter and sets no Chartboost callback.
	/// </summary>
	public void ShowPausePopup()
	{
		UnSelectAllBooster();

		if (PopupInSceneManager.inst.CheckIsGameCanPause("OptionPopup"))
		{
			GameSceneManager.inst.Pause();
			string param = ButtonPause.transform.position.x.ToString() + "|" + ButtonPause.transform.position.y.ToString();
			if (PopupInSceneManager.inst.CheckIsGameCanPause("OptionPopup"))
			{
				PopupInSceneManager.inst.SpawnSpecialPopup("OptionPopup", param);
			}
		}
	}

	/// <summary>
	/// Fires the bar's "start" node only when the count falls below the lowest value recorded, then
	/// records it. Rising counts are ignored.
	/// </summary>
	public void CheckBlinkingBarByMove(int move)
	{
		if (currentMove > move)
		{
			currentMove = move;
			bar.ActivateNode("start");
		}
	}

	/// <summary>
	/// Coroutine that counts the constraint text up from (constraint - bonus) to the current value.
	/// It adds 0.03 per frame, so it takes 34 frames and ends at 1.02. Example: bonus 5 and
	/// constraint 15 show 10, then 11, and so on, ending at floor(15.1) = 15. isPlayingBonus stops
	/// Update from overwriting the text meanwhile. timerText must be non-null.
	/// </summary>
	public IEnumerator PlayBonusGameConstraint(int bonus)
	{
		isPlayingBonus = true;
		float whiteBarpercent = 0;
		float percent = 1;
		// The base is fixed when the coroutine starts, while GameConstraint is re-read every
		// frame.
		int baseConstraint = (int)GameSceneManager.GameConstraint - bonus;

		// Animate whiteBarpercent
		while (whiteBarpercent < percent)
		{
			whiteBarpercent += 0.03f;
			timeBar.transform.localScale = new Vector3(0.9f * lastBarpercent, timeBar.transform.localScale.y, timeBar.transform.localScale.z);

			if (selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.Move)
			{
				timerText.Text = Mathf.Floor(baseConstraint + (whiteBarpercent * (GameSceneManager.GameConstraint - baseConstraint))).ToString();
			}
			else if (selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack)
			{
				float seconds = Mathf.Ceil(baseConstraint + (whiteBarpercent * (GameSceneManager.GameConstraint - baseConstraint)));
				if (seconds <= 0)
				{
					seconds = 0;
				}
				float minutes = seconds / 60;
				timerText.Text = string.Format("{0:00}:{1:00}", (int) minutes, (int) (seconds % 60));
			}

			yield return 0;
		}

		isPlayingBonus = false;
	}

	/// <summary>
	/// Records the new remaining count for one target. The counter animates on the next
	/// UpdateTargetPanelNumber call, and the index must already exist in showTargetCubeDecuctList.
	/// </summary>
	public void PlayTargetCubeRunnintText(int indexInTargetList)
	{
		int decuctResult = selectedLevelData.targetNumber[indexInTargetList] - GameSceneManager.GameTarget[indexInTargetList];
		showTargetCubeDecuctList[indexInTargetList] = decuctResult;
	}

	public void PlayTargetCubeCollectAnim(int index)
	{
		// Plays the "Collected" state on animator layer 2.
		ObjAnimatorList[index].Play(collectStateHash, 2);
	}

	/// <summary>
	/// Only for DestroyCube and DefeatBoss. When a pending count differs from the shown one, the
	/// counter runs from shown to pending over 0.1 and the shown value is updated. Example: shown 5
	/// and pending 3 animate 5 to 3. The check mark follows the live remaining count, and
	/// DefeatBoss never shows it.
	/// </summary>
	public void UpdateTargetPanelNumber()
	{
		if (selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube || selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
		{
			if (GameSceneManager.GameTarget.Count > 0)
			{
				for (int i = 0; i < GameSceneManager.GameTarget.Count; i++)
				{
					int number = selectedLevelData.targetNumber[i] - GameSceneManager.GameTarget[i];

					if (showTargetCubeCountList[i] != showTargetCubeDecuctList[i])
					{
						AnimationDriver.SetupRunningTextForTextCtrl(TextCounterList[i].gameObject, showTargetCubeCountList[i], showTargetCubeDecuctList[i], 0.1f, "0");

						if (number == 0 && selectedLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss)
						{
							ObjAnimatorList[i].SetBool("AnimateCheckMark", true);
						}
						else if (ObjAnimatorList[i].GetBool("AnimateCheckMark"))
						{
							ObjAnimatorList[i].SetBool("AnimateCheckMark", false);
						}

						showTargetCubeCountList[i] = showTargetCubeDecuctList[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// Seeds both lists with the current remaining counts and writes them straight to the counters
	/// with no animation.
	/// </summary>
	public void SetupDisplayTargetPanelNumber()
	{
		showTargetCubeCountList = new List<int>();
		
		if (selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube || selectedLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
		{
			if (GameSceneManager.GameTarget.Count > 0)
			{
				for (int i = 0; i < GameSceneManager.GameTarget.Count; i++)
				{
					int number = selectedLevelData.targetNumber[i] - GameSceneManager.GameTarget[i];
					TextCounterList[i].Text = string.Empty + number;
					showTargetCubeCountList.Add(number);
					showTargetCubeDecuctList.Add(number);
					if (number == 0 && selectedLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss)
					{
						ObjAnimatorList[i].SetBool("AnimateCheckMark", true);
					}
					else if (ObjAnimatorList[i].GetBool("AnimateCheckMark"))
					{
						ObjAnimatorList[i].SetBool("AnimateCheckMark", false);
					}
				}
			}
		}
	}

	/// <summary>
	/// With goal data, only objective sprites whose parsed cube type is in ObjectiveType switch to
	/// the reminder. With null, every sprite does.
	/// </summary>
	public void ShowGoalReminder(GoalObjectiveData goalObjectiveData = null)
	{
		if (goalObjectiveData != null)
		{
			foreach (var switchSprite in ObjSpriteList)
			{
				var cubeTypeFromSprite = getCubeTypeFromSprite(switchSprite);
				if (!goalObjectiveData.ObjectiveType.Contains(cubeTypeFromSprite))
				{
					continue;
				}
				else
				{
					switchSprite.SetGuiMainState(GUIMainState.ActiveIdle);
					switchSprite.SetGuiSubState(GUISubState.GoalReminder);
				}
			}
		}
		else
		{
			foreach (var switchSprite in ObjSpriteList)
			{
				switchSprite.SetGuiMainState(GUIMainState.ActiveIdle);
				switchSprite.SetGuiSubState(GUISubState.GoalReminder);
			}
		}
	}

	/// <summary>
	/// Starts a drag animation only from one of the three idle states. Values 1, 2 and 3 pick a
	/// trigger; any other value does nothing.
	/// </summary>
	public void PlaySpingingHourGlass(int totalSeconds)
	{
		if (hourglassAnim != null)
		{
			if (hourglassAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle") 
				|| hourglassAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle Angry")
				|| hourglassAnim.GetCurrentAnimatorStateInfo(0).IsName("Idle Most Angry"))
			{
				switch (totalSeconds)
				{
					case 1:
					{
						hourglassAnim.SetTrigger("StartDragging");
						break;
					}
					case 2:
					{
						hourglassAnim.SetTrigger("StartDragging2Sec");
						break;
					}
					case 3:
					{
						hourglassAnim.SetTrigger("StartDragging3Sec");
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps the remaining percent to IdleState: [25,50) gives 1, [0,25) gives 2, anything else
	/// gives 0. Examples: 30 gives 1, 10 gives 2, 60 or -5 give 0. It then fires "Drop".
	/// </summary>
	public void StopHourGlass(float currentGameConstrainPercent)
	{
		if (hourglassAnim != null)
		{
			if (currentGameConstrainPercent < 50f && currentGameConstrainPercent >= 25f)
			{
				hourglassAnim.SetInteger("IdleState", 1);
			}
			else if (currentGameConstrainPercent < 25 && currentGameConstrainPercent >= 0)
			{
				hourglassAnim.SetInteger("IdleState", 2);
			}
			else
			{
				hourglassAnim.SetInteger("IdleState", 0);
			}
			hourglassAnim.SetTrigger("Drop");
		}
	}

	/// <summary>
	/// Same banding as StopHourGlass, but it jumps to "Idle" with a zero-length crossfade instead
	/// of a trigger.
	/// </summary>
	public void ForceHourGlassToIdle(float currentGameConstrainPercent)
	{
		if (hourglassAnim != null)
		{
			if (currentGameConstrainPercent < 50f && currentGameConstrainPercent >= 25f)
			{
				hourglassAnim.SetInteger("IdleState", 1);
			}
			else if (currentGameConstrainPercent < 25 && currentGameConstrainPercent >= 0)
			{
				hourglassAnim.SetInteger("IdleState", 2);
			}
			else
			{
				hourglassAnim.SetInteger("IdleState", 0);
			}
			hourglassAnim.CrossFade("Idle", 0);
		}
	}

	/// <summary>
	/// Same banding, written only when the band differs from currentHourGlassIdleState.
	/// </summary>
	public void PlayHourGlassBehaviorWithRemainTime(float currentGameConstrainPercent)
	{
		if (hourglassAnim != null)
		{
			if (currentGameConstrainPercent < 50f && currentGameConstrainPercent >= 25f)
			{
				if (currentHourGlassIdleState != 1)
				{
					hourglassAnim.SetInteger("IdleState", 1);
					currentHourGlassIdleState = 1;
				}
			}
			else if (currentGameConstrainPercent < 25 && currentGameConstrainPercent >= 0)
			{
				if (currentHourGlassIdleState != 2)
				{
					hourglassAnim.SetInteger("IdleState", 2);
					currentHourGlassIdleState = 2;
				}
			}
			else
			{
				if (currentHourGlassIdleState != 0)
				{
					hourglassAnim.SetInteger("IdleState", 0);
					currentHourGlassIdleState = 0;
				}
			}
		}
	}

	public void ForceStopHourGlass()
	{
		if (hourglassAnim != null)
		{
			hourglassAnim.SetInteger("IdleState", 0);
			hourglassAnim.SetTrigger("Drop");
		}
	}

	/// <summary>
	/// Removes "Obj_" from the sprite name and parses the rest as a CubeType, with "mud" mapped to
	/// TargetTile1. Enum.Parse throws if the remaining name is not a member.
	/// </summary>
	private CubeType getCubeTypeFromSprite(SwitchSprite switchSprite)
	{
		if (switchSprite.SpriteName.Replace("Obj_", string.Empty) == "mud")
		{
			return CubeType.TargetTile1;
		}

		return (CubeType)System.Enum.Parse(typeof(CubeType), switchSprite.SpriteName.Replace("Obj_", string.Empty));
	}

	/// <summary>
	/// objNumber is 1-based: 1 reads index 0. Out-of-range numbers return ActiveIdle.
	/// </summary>
	public GUIMainState GetObjectivePanelMainState(int objNumber)
	{
		if (ObjSpriteList.Count > objNumber - 1 && objNumber > 0)
		{
			return ObjSpriteList[objNumber - 1].MainState;
		}

		return GUIMainState.ActiveIdle;
	}

	/// <summary>
	/// Same 1-based lookup; out-of-range numbers return None.
	/// </summary>
	public GUISubState GetObjectivePanelSubState(int objNumber)
	{
		if (ObjSpriteList.Count > objNumber - 1 && objNumber > 0)
		{
			return ObjSpriteList[objNumber - 1].SubState;
		}

		return GUISubState.None;
	}

	/// <summary>
	/// Showing also takes the objective display off the overlay layer before both panels fly in.
	/// </summary>
	public void SetShowGUI(bool show)
	{
		if (show)
		{
			inst.ShowObjectiveDisplayOnBlackOverlay(false);
			if (mainGUIAnim != null)
			{
				SetGuiMainState(GUIMainState.FlyIn, mainGUIAnim);
			}
			if (boosterGUIAnim != null)
			{
				SetGuiMainState(GUIMainState.FlyIn, boosterGUIAnim);
			}
		}
		else
		{
			if (mainGUIAnim != null)
			{
				SetGuiMainState(GUIMainState.FlyOut, mainGUIAnim);
			}
			if (boosterGUIAnim != null)
			{
				SetGuiMainState(GUIMainState.FlyOut, boosterGUIAnim);
			}
		}
	}

	public void DisplayHourGlass(bool isShow)
	{
		if (HourGlassObj != null)
		{
			HourGlassObj.gameObject.SetActive(isShow);
		}
	}

	/// <summary>
	/// Reports only a transition on layer 0, not a playing state.
	/// </summary>
	public bool IsTopGuiPlayAnimation()
	{
		if (mainGUIAnim != null)
		{
			return mainGUIAnim.IsInTransition(0);
		}

		return false;
	}

	public bool IsButtomGuiPlayAnimation()
	{
		if (boosterGUIAnim != null)
		{
			return boosterGUIAnim.IsInTransition(0);
		}

		return false;
	}

	/// <summary>
	/// True means the coroutine was started, not that the state change was confirmed.
	/// </summary>
	public bool SetGuiMainState(GUIMainState mainState, Animator anim)
	{
		if (anim != null)
		{
			StartCoroutine(CheckTransitionIsAvaliableForMainState(mainState, anim));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true even when anim is null.
	/// </summary>
	public bool SetGuiSubState(GUISubState subState, Animator anim)
	{
		if (anim != null)
		{
			StartCoroutine(CheckTransitionIsAvaliableForSubState(subState, anim));
		}
		return true;
	}

	public void PlayGuageTimeout()
	{
		if (_topGuiGuage1 != null)
		{
			_topGuiGuage1.SetTrigger("TimeOut");
		}
	}

	/// <summary>
	/// The idol variant of the freeze parameter is used only while an idol icon is active in a
	/// level that is not time attack.
	/// </summary>
	public void ShowFreezeTimeBar(bool isShow)
	{
		if (_topGuiGuage1 != null)
		{
			if (!isIdolBoosterActive || isTimeLevel)
			{
				_topGuiGuage1.SetBool("FreezeBar", isShow);
			}
			else
			{
				_topGuiGuage1.SetBool("FreezeBar_Idol", isShow);
			}
		}
	}

	public void ShowPlusFiveMoveAnimation()
	{
		if (_topGuiGuage1 != null)
		{
			_topGuiGuage1.SetTrigger("PlusMove");
		}
	}

	/// <summary>
	/// objectiveNumber is 0-based: 0 looks up "Objective1". Returns null if that sprite lacks a
	/// SwitchSprite, and a zero vector if "GenericObjective" is missing.
	/// </summary>
	public Vector3? GetObjectCubePositionInPanel(int objectiveNumber)
	{
		Vector3 position = new Vector3();
		Transform genericObjectiveObj = objDisplayGrp.transform.FindChild("GenericObjective");
		if (genericObjectiveObj != null)
		{
			int index = objectiveNumber + 1;
			if (genericObjectiveObj.FindChild("Objective" + index).FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>() == null)
			{
				return null;
			}
			SwitchSprite switchSprite = genericObjectiveObj.FindChild("Objective" + index).FindChild("Anim").FindChild("Sprite").GetComponent<SwitchSprite>();
			position = switchSprite.gameObject.transform.position;
		}

		return position;
	}

	public Vector3 GetGaugePosition()
	{
		return timebarAnim.transform.position;
	}

	public float GetScaleForCurrentTranstform()
	{
		return 0.3f;
	}

	/// <summary>
	/// Sets the parameter, waits one frame, then records the new state only if layer 0 is
	/// transitioning. Any animator other than mainGUIAnim updates the booster fields.
	/// </summary>
	private IEnumerator CheckTransitionIsAvaliableForMainState(GUIMainState newState, Animator anim)
	{
		if (anim != null)
		{
			anim.SetInteger("MainState", (int)newState);
			yield return 0;
			if (anim.IsInTransition(0))
			{
				if (anim == mainGUIAnim)
				{
					MainGUIMainState = newState;
					MainGUISubState = GUISubState.None;
				}
				else
				{
					BoosterGUIMainState = newState;
					BoosterGUISubState = GUISubState.None;
				}
			}
		}
	}

	/// <summary>
	/// If no transition started after one frame, the recorded sub-state falls back to None instead
	/// of keeping the old value.
	/// </summary>
	private IEnumerator CheckTransitionIsAvaliableForSubState(GUISubState newSubState, Animator anim)
	{
		if (anim != null)
		{
			anim.SetInteger("SubState", (int)newSubState);
			yield return 0;
			if (anim.IsInTransition(0))
			{
				if (anim == mainGUIAnim)
				{
					MainGUISubState = newSubState;
				}
				else
				{
					BoosterGUISubState = newSubState;
				}
			}
			else
			{
				if (anim == mainGUIAnim)
				{
					MainGUISubState = GUISubState.None;
				}
				else
				{
					BoosterGUISubState = GUISubState.None;
				}
			}
		}
	}

	/// <summary>
	/// GetComponentsInChildren includes the root itself, so the whole objective group moves to z
	/// -55 and the "4th_pass" layer, or back to 0 and "Default".
	/// </summary>
	public void ShowObjectiveDisplayOnBlackOverlay(bool isShow)
	{
		Transform generic = mainGUI.FindChild("Anim/ObjectiveDisplay/GenericObjective");
		if (generic == null)
		{
			return;
		}

		generic.localPosition = new Vector3(generic.localPosition.x, generic.localPosition.y, isShow ? -55 : 0);

		Transform[] transforms = generic.GetComponentsInChildren<Transform>();
		foreach (var childTransform in transforms)
		{
			childTransform.gameObject.layer = LayerMask.NameToLayer(isShow ? "4th_pass" : "Default");
		}
	}

	/// <summary>
	/// The flag is cleared inside the loop, so it stays unchanged when there are no booster
	/// buttons; the same holds for ForceHideBoosterIcon.
	/// </summary>
	public void ShowBoosterIcon()
	{
		foreach (var buttonBooster in gameBoosterButtonList)
		{
			buttonBooster.PlayInitialAnimation(true);
			isDisableBoosterButton = false;
		}
	}

	public void UpdateBoosterAmount()
	{
		foreach (var buttonBooster in gameBoosterButtonList)
		{
			buttonBooster.SetupSprite();
		}
	}

	public void ForceHideBoosterIcon()
	{
		foreach (var buttonBooster in gameBoosterButtonList)
		{
			buttonBooster.HideBoosterIcon();
			isDisableBoosterButton = true;
		}
	}

	public void ForceShowBoosterIcon()
	{
		foreach (var buttonBooster in gameBoosterButtonList)
		{
			buttonBooster.DisplayBoosterIcon();
		}
	}

	/// <summary>
	/// Does nothing unless both idol icons are assigned.
	/// </summary>
	public void HideAllIdolBoosterIcon()
	{
		if (GoldIdolIcon != null && DiamondIdolIcon != null)
		{
			isIdolBoosterActive = false;
			GoldIdolIcon.gameObject.SetActive(false);
			DiamondIdolIcon.gameObject.SetActive(false);
		}
	}

	public void ShowGoldIdolBoosterIcon()
	{
		isIdolBoosterActive = true;
		GoldIdolIcon.gameObject.SetActive(true);
	}

	public void ShowDiamondIdolBoosterIcon()
	{
		isIdolBoosterActive = true;
		DiamondIdolIcon.gameObject.SetActive(true);
	}

	/// <summary>
	/// Binds the i-th ButtonBooster in hierarchy order to the i-th available booster. There must be
	/// at least as many buttons as boosters; extra buttons keep whatever type they had.
	/// </summary>
	private void setupBoosterIcon()
	{
		gameBoosterButtonList = boosterGUI.GetComponentsInChildren<ButtonBooster>().ToList();
		for (int i = 0; i < gameplayBoosterList.Count; i++)
		{
			var booster = gameplayBoosterList[i];
			gameBoosterButtonList[i].BoosterType = booster;
			gameBoosterButtonList[i].SetupSprite();
		}
	}

	/// <summary>
	/// Status callback from BoosterManager. Each status goes to the first button with the same
	/// type, and statuses with no matching button are ignored.
	/// </summary>
	private void updateBoosterButtonGUI(List<BoosterStatus> boosterStatusList)
	{
		foreach (BoosterStatus boosterStatus in boosterStatusList)
		{
			ButtonBooster buttonBooster = null;
		
			buttonBooster = gameBoosterButtonList.FirstOrDefault((ButtonBooster b) => b.BoosterType == boosterStatus.BoosterType);

			if (buttonBooster != null)
			{
				buttonBooster.CurrentState = boosterStatus.CurrentState;
				buttonBooster.DisplayAnimationfromBoosterState();
			}
		}
	}

	/// <summary>
	/// Requires timebarAnim, so Start assigns it first. The bar's SpriteRenderer and Transition are
	/// read from the same node.
	/// </summary>
	private void setupBar()
	{
		timerText = TimeCountGauge.FindChild("Anim").FindChild("Text").GetComponent<TextCtrl>();
		timeBar = TimeCountGauge.FindChild("Anim/Container/Bar").GetComponent<SpriteRenderer>();

		bar = TimeCountGauge.FindChild("Anim/Container/Bar").GetComponent<Transition>();
		if (selectedLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack)
		{
			timebarAnim.SetBool("IsTimeLevel", true);
		}
		else 
		{
			timebarAnim.SetBool("IsTimeLevel", false);
		}
	}

	/// <summary>
	/// Until this runs, the gauge methods that check _topGuiGuage1 do nothing.
	/// </summary>
	private void setupAnimatorForBar()
	{
		_topGuiGuage1 = timebarAnim;
	}
}
