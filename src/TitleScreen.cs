/*
 * Drives the title screen: Start lays out the right, middle and logo groups in screen pixels, and
 * Update waits until Main.inst allows the play button, then fires the entry animation and routes
 * each frame's mouse input. Input goes first to the scene popup manager, then to the play, login
 * and settings buttons, then to the option buttons, and the first one that handles it ends the
 * frame. Pressing play picks a world id and, for worlds past 1 whose asset bundles are not loaded,
 * runs a connection-check coroutine. While that coroutine runs, checkingConnection blocks all
 * input. In debug builds OnGUI draws a collapsible panel for login, audio switches and clearing
 * the cache.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitleScreen : MonoBehaviour
{
	public Button2D PlayButton;
	public Button2D LoginButton;
	public Button2D SettingsButton;
	public Button2D[] OptionButtons;
	public InternetChecker ConnectionChecker;

	/// <summary>
	/// Latches once, so the animator trigger and the button setup below run a single time.
	/// </summary>
	bool playButtonShown;
	bool optionsShown;
	/// <summary>
	/// Makes sure sound 1001 plays only once, on the first frame input is handled after the play
	/// button appears.
	/// </summary>
	bool playedLoaderInSound;

	bool checkingConnection;	// 正在检测网络连接是否有误

	bool showDebugButtons;	// 显示调试按钮

	void Start()
	{
        Main.SkipTitleScreen = false;

		checkingConnection = false;

		Transform rightGrp = transform.Find("RightGrp");
		// Positions are in pixels: on an 800x480 screen the right group sits at x=800, the middle
		// group at x=400 and the logo at (400, 480).
		rightGrp.position = new Vector3(Screen.width, 0, 0);
		Transform midGrp = transform.Find("MidGrp");
		midGrp.position = new Vector3(Screen.width / 2f, 0, 0);
		Transform logoGrp = transform.Find("Logo");
		logoGrp.position = new Vector3(Screen.width / 2f, Screen.height, 0);
	}

	void Update()
	{

		// Main.inst may not exist yet, and nothing below runs until it does.
		if (Main.inst == null) return;

		if (Main.inst.CanShowPlayButton && !playButtonShown)
		{
			playButtonShown = true;
			Animator animator = GetComponent<Animator>();
			animator.SetTrigger("StartPlay");
			if (PPLSDK.IsLoggedIn)
			{
				LoginButton.gameObject.SetActive(false);
			}
			foreach (Button2D button in OptionButtons)
			{
				button.gameObject.SetActive(true);
				// Option buttons are activated but hidden at once, so the settings button can
				// later reveal them.
				button.SetShow(false, 0);
			}
		}

		// While the connection coroutine runs, every click is ignored.
		if (playButtonShown && !checkingConnection)
		{
			if (!playedLoaderInSound)
			{
				AudioManager.inst.PlaySound(1001, 0f);
				playedLoaderInSound = true;
			}

			// 如果弹窗正在显示，则不处理后面的input
			if (PopupInSceneManager.inst.ProcessInput(Input.GetMouseButtonDown(0),
													  Input.GetMouseButton(0),
													  Input.GetMouseButtonUp(0),
													  GetRay(Input.mousePosition)))
			{
				return;
			}

			// The else-if chain lets at most one control take a click per frame; each control gets
			// the down, held and up flags plus a ray from the current scene's camera.
			if (PlayButton.ProcessInput(Input.GetMouseButtonDown(0),
										Input.GetMouseButton(0),
										Input.GetMouseButtonUp(0),
										GetRay(Input.mousePosition)))
			{
                UserProgressController userProController = UserProgressHandler.GetInstance().Controller;
                LottoResult lr = userProController.GetLottoResult();
                int worldId = 1;
                // A selected level is used only while the lotto result is not Finished; otherwise
                // the last unlocked world wins. Example: selected level in world 3 with lotto
                // still running gives worldId 3.
                if (LevelDataManager.GetSelectedLevelData() != null && lr.Status != LottoResult.LottoStatus.Finished)
                {
                    worldId = LevelDataManager.GetWorldIdByLevelId(LevelDataManager.GetSelectedLevelData().id);
                    Debug.Log("loadSceneName currentLevelData != null");
                }
                else
                {
                    worldId = userProController.GetLastUnlocedkWorldId();
                    Debug.Log("loadSceneName currentLevelData == null");
                }

                // World 1, or loaded bundles, starts play at once with true; otherwise the
                // coroutine decides, and this frame returns without starting play.
                if (worldId>1 && !SceneBundleManager.inst.CheckAssetsBundleLoaded())
                {
                    StartCoroutine(internetConnectionChecker());
                    return;
                }
                Main.inst.PlayButtonPressed(true);
				return;
			}
			else if (LoginButton.ProcessInput(Input.GetMouseButtonDown(0),
					                          Input.GetMouseButton(0),
					                          Input.GetMouseButtonUp(0),
					                          GetRay(Input.mousePosition)))
			{
				// On success the play call is told whether bundles are already loaded; a failed
				// login does nothing.
				LoginHelper.GetInstance().Login(delegate(bool success)
				{
					if (success)
					{
                        Main.inst.PlayButtonPressed(SceneBundleManager.inst.CheckAssetsBundleLoaded());
					}
				});
				return;
			}
			else if (SettingsButton.ProcessInput(Input.GetMouseButtonDown(0),
				                     Input.GetMouseButton(0),
				                     Input.GetMouseButtonUp(0),
				                     GetRay(Input.mousePosition)))
			{
				// Both branches stagger by 0.1 s per index, so the third button moves after 0.2 s;
				// the flag flips only after the loop.
				if (optionsShown)
				{
					for (int i = 0; i < OptionButtons.Length; i++)
					{
						Button2D button = OptionButtons[i];
						button.gameObject.SetActive(true);
						button.SetShow(false, i * 0.1f);
					}
				}
				else
				{
					for (int i = 0; i < OptionButtons.Length; i++)
					{
						Button2D button = OptionButtons[i];
						button.gameObject.SetActive(true);
						button.SetShow(true, i * 0.1f);
					}
				}
				optionsShown = !optionsShown;
				return;
			}
			else
			{
				// Only reached when no main button took the click; the first option button that
				// handles it ends the frame.
				foreach (Button2D button in OptionButtons)
				{
					if (button.ProcessInput(Input.GetMouseButtonDown(0),
					                        Input.GetMouseButton(0),
					                        Input.GetMouseButtonUp(0),
					                        GetRay(Input.mousePosition))) return;
				}
			}
		}
	}

	Ray GetRay(Vector2 inputPosition)
	{
		// With no current scene a default Ray is returned instead of touching a camera.
		if (SceneManager.inst.currentScene == null) return new Ray();
		return SceneManager.inst.currentScene.GetComponent<Camera>().ScreenPointToRay(new Vector3(inputPosition.x, inputPosition.y, 0));
	}

    private IEnumerator internetConnectionChecker()
    {
        // Setting this first stops Update from handling input until a result is known.
        checkingConnection = true;
        // The loop repeats the check until the status is Connected; a NoConnectivity or
        // BadInternet result starts play with false and then checks again.
        do
        {
            ConnectionChecker.CheckInternet();
            // Waits 1.5 s, then polls every frame until the checker leaves the Checking state.
            yield return new WaitForSeconds(1.5f);
            while (ConnectionChecker.ConnectivityStatus == InternetStatus.Checking)
            {
                yield return null;
            }
            // Input is re-enabled as soon as a result exists, before play is started.
            checkingConnection = false;
            
            if (ConnectionChecker.ConnectivityStatus == InternetStatus.NoConnectivity ||
                ConnectionChecker.ConnectivityStatus == InternetStatus.BadInternet)
            {
                Main.inst.PlayButtonPressed(false);
            }
            else if (ConnectionChecker.ConnectivityStatus == InternetStatus.Connected)
            {
                Main.inst.PlayButtonPressed(false);
            }
        } while (ConnectionChecker.ConnectivityStatus != InternetStatus.Connected);
    }

	void OnGUI()
	{
		// Only debug builds draw this panel.
		if (!Debug.isDebugBuild || Main.inst == null) return;
		// The ratios are integer quotients: a 1280x720 landscape screen gives 1280/800 = 1 and
		// 720/480 = 1, so sizes stay at their base values.
		float widthScreenScaleRatio = (Screen.width < Screen.height) ? (Screen.width / 480) : (Screen.width / 800);	// 在800 x 480坐标环境下宽度适应比例
		float heightScreenScaleRatio = (Screen.width < Screen.height) ? (Screen.height / 800) : (Screen.height / 480);	// 在800 x 480坐标环境下高度适应比例
		int btnMarginX = Mathf.RoundToInt(10 * widthScreenScaleRatio);
		int btnMarginY = Mathf.RoundToInt(100 * heightScreenScaleRatio);
		int btnDMarginY = Mathf.RoundToInt(50 * heightScreenScaleRatio);
		int width = Mathf.RoundToInt(120 * widthScreenScaleRatio);
		int height = Mathf.RoundToInt(40 * heightScreenScaleRatio);

		bool music = GameSetting.GetSwtich(GameSettingSwtichType.Music);
		bool sound = GameSetting.GetSwtich(GameSettingSwtichType.Sound);
		// The square toggle is height by height pixels; while collapsed it is the only button
		// drawn.
		if (GUI.Button(new Rect(btnMarginX, btnMarginY, height, height), (showDebugButtons ? "-" : "+")))
		{
			showDebugButtons = !showDebugButtons;
		}
		if (!showDebugButtons)
		{
			return;
		}
		// Each further row sits btnDMarginY lower than the previous one.
		if (GUI.Button(new Rect(btnMarginX, btnMarginY + btnDMarginY, width, height), ("close")))
		{
			showDebugButtons = false;
		}
		if (GUI.Button(new Rect(btnMarginX, btnMarginY + btnDMarginY * 2, width, height), (PPLSDK.IsLoggedIn ? "log out" : "log in")))
		{
			if (!PPLSDK.IsLoggedIn)
			{
				// The login result is ignored here.
				PPLSDK.Login(delegate(bool b)
				{

				});
			}
			else
			{
				PPLSDK.Logout();
			}
		}

		if (GUI.Button(new Rect(btnMarginX, btnMarginY + btnDMarginY * 3, width, height), "toggle music: " + music))
		{
			GameSetting.SetSwitch(GameSettingSwtichType.Music, !music);
		}
		if (GUI.Button(new Rect(btnMarginX, btnMarginY + btnDMarginY * 4, width, height), "toggle sound: " + sound))
		{
			GameSetting.SetSwitch(GameSettingSwtichType.Sound, !sound);
		}
		if (GUI.Button(new Rect(btnMarginX, btnMarginY + btnDMarginY * 5, width, height), ("Clean Cache")))
		{
			Caching.CleanCache();
		}
	}
}
