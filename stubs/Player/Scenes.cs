// Stand-in for the game's Unity scenes: each scene's root objects, the game components it holds and the content their code counts on.
using System;
using System.Collections.Generic;
using System.Reflection;
using GameScenes.Utils.Board;
using UnityEngine;

namespace Player
{
	public static class Scenes
	{
		public const string First = "Main";
		// the worlds of the map, as WorldTransitionPopup counts them
		const int Worlds = 10;

		static Dictionary<string, Type> gameTypes;
		static List<string> missing = new List<string>();
		static List<GameObject> built = new List<GameObject>();
		static HashSet<FieldInfo> leftEmpty = new HashSet<FieldInfo>();

		public static void Register()
		{
			// a Transition with no owner moves its own object (cubes as they swap and fall, counters as they count)
			LeaveEmpty(typeof(Transition), "owner");
			// a map has the portals to the worlds beside it only (BuildMap)
			LeaveEmpty(typeof(LevelSelect), "ButtonGoForth");
			LeaveEmpty(typeof(LevelSelect), "ButtonGoBack");
			Engine.RegisterScene(First, delegate { Build(First, BuildMain); });
			Engine.RegisterScene("WelcomeScreen", delegate { Build("WelcomeScreen", BuildTitle); });
			// the map of a world is "LevelSelect" + its number (the game's SceneManager turns plain "LevelSelect" into one)
			Engine.RegisterScene("LevelSelect1", delegate { Build("LevelSelect1", BuildMap); });
			BundleMaps();
			Engine.RegisterScene("GameScreen", delegate { Build("GameScreen", BuildGame); });
			Engine.RegisterScene("AssetBundleLoaderScene", delegate { Build("AssetBundleLoaderScene", BuildLoader); });
			Engine.RegisterScene("HalloweenAdvent", delegate { Build("HalloweenAdvent", BuildAdvent); });
		}

		// Main and what it reaches beside it; Main keeps its object across loads, AudioManager and SFXManager keep theirs.
		// The title is here too: a returning player waits on its play button (its Start turns Main.SkipTitleScreen
		// off), and it passes the popups their input.
		static void BuildMain()
		{
			SceneCamera();
			TitleButtons(Root("TitleScreen", "TitleScreen"));
			GameObject main = Root("Main", "Main", "Localization", "SceneManager", "PopupInSceneManager", "GoldStoreManager", "VideoAdsController", "TALRORAChartBoostController", "HUDFPS");
			// Localization falls back to its first font and multiplier
			Localization localization = main.GetComponent<Localization>();
			Font font = new Font();
			font.name = "Default";
			localization.fontList = new Font[] { font };
			localization.fontSizeMultipliers = new float[] { 1f };
			GameObject audio = Root("AudioManager", "AudioManager");
			BlankSounds(audio);
			EffectPrefabs(Root("SFXManager", "SFXManager").GetComponent<SFXManager>());
			PopupContent();
		}

		// Each kind of effect indexes its prefabs by its enum (GameFXTypes.cs); blocker breaks by the blocker's level.
		static void EffectPrefabs(SFXManager sfx)
		{
			const int BlockerLevels = 4;
			sfx.particleFxPrefabs = Prefabs("ParticleFx", Enum.GetValues(typeof(PARTICLE_FX_TYPE)).Length);
			sfx.textFxPrefabs = Prefabs("TextFx", Enum.GetValues(typeof(TEXT_FX_TYPE)).Length);
			sfx.webFxPrefabs = Prefabs("WebFx", 1);
			sfx.sandFxPrefabs = Prefabs("SandFx", 1);
			sfx.streakFxPrefabs = Prefabs("StreakFx", Enum.GetValues(typeof(STREAK_FX_TYPE)).Length);
			sfx.bombBlastFxPrefab = Prefabs("BombBlastFx", 1);
			sfx.blockerBreakPrefabs = Prefabs("BlockerBreakFx", BlockerLevels);
			sfx.boosterFxPrefabs = Prefabs("BoosterFx", Enum.GetValues(typeof(BOOSTER_FX_TYPE)).Length);
			sfx.bossFxPrefabs = Prefabs("BossFx", Enum.GetValues(typeof(BOSS_FX_TYPE)).Length);
		}

		// What popup prefabs hold that their code counts by, and their controls apart so that a tap finds one.
		static void PopupContent()
		{
			BriefContent();
			Grid(Popup(PopupType.ChapterGatePopup), 0f, "ButtonBuy", "ButtonAskFriends", "ButtonSearch", "ButtonWatchVideo", "buttonClose", "friendPanel/ButtonConnect");
			Grid(Popup(PopupType.HeartRefillPopup), 0f, "buttonClose", "ButtonRefill", "ButtonAskFriends", "ButtonGetVideoReward");
			MessageCenterContent();
			WorldPickerContent();
			GoldShopContent();
			Grid(Popup("StarterPackagePopup"), 0f, "ButtonClose", "ButtonBuy", "BoosterInfoText");
			Grid(Popup(PopupType.LogoutPopup), SidePopupMiddle(), "buttonClose", "buttonLogout");
			Grid(Popup(PopupType.FirstFacebookPromptPopup), SidePopupMiddle(), "ButtonClose", "ButtonConnect");
			OptionContent();
			Grid(Popup(PopupType.HowToPlayPopup), SidePopupMiddle(), "buttonClose", "ButtonOk");
			Grid(Popup(PopupType.BuyGoldReconnectPopup), SidePopupMiddle(), "buttonClose");
			Grid(Popup(PopupType.BoosterInformationPopUp), 0f, "buttonClose", "buttonBuy", "friendPanel/ButtonConnect");
			Grid(Popup(PopupType.FakeShopPopup), 0f, "BuyFree", "friendPanel/ButtonConnect");
			Grid(Popup(PopupType.BuyGoldRewardPopup), 0f, "ButtonOK", "ButtonClose");
			Grid(Popup(PromopackageData.POPUPTYPE_WITHBUTTON), 0f, "buttonAction", "buttonClose");
			ShopContent();
			// the end-of-level popups' buttons
			Apart("FailConfirmPopup", "ButtonAddMore", "ButtonWatchVideo", "ButtonClose");
			Apart(PopupType.FailPopup, "buttonRetry", "buttonQuit", "PermanantBoosterShop");
			Apart(PopupType.WinPopup, "buttonRetry", "buttonNext");
			// what their animators go on to by themselves, which their code waits for
			AnimatorChain.Add(Resources.Load<GameObject>(PopupInSceneManager.PREFAB_FOLDER + "LevelCompletePopup").transform, "Anim", "Destroy", "LevelComplete_Stage4");
			AnimatorChain.Add(Resources.Load<GameObject>(PopupInSceneManager.PREFAB_FOLDER + PopupType.WinPopup).transform, "GoldRewardSequenceAnimator", "Show", "Finish");
			Transform fail = Resources.Load<GameObject>(PopupInSceneManager.PREFAB_FOLDER + PopupType.FailPopup).transform;
			AnimatorChain.Add(fail, "FailTutorial", null, "FinishState");
			// the fail summary's shop button idles in its own way
			fail.Find("PermanantBoosterShop").gameObject.AddComponent<Button2DMultiIdle>();
			Apart(PopupType.GiveupConfirmPopup, "buttonConfirm", "buttonCancel");
		}

		// The music and sound buttons are the game's setting switches.
		static Button2D[] SettingSwitches(Transform parent, string music, string sound)
		{
			Button2DSettingSwitch musicSwitch = parent.Find(music).gameObject.AddComponent<Button2DSettingSwitch>();
			musicSwitch.SwitchType = GameSettingSwtichType.Music;
			Button2DSettingSwitch soundSwitch = parent.Find(sound).gameObject.AddComponent<Button2DSettingSwitch>();
			soundSwitch.SwitchType = GameSettingSwtichType.Sound;
			return new Button2D[] { musicSwitch, soundSwitch };
		}

		// in a row below the popup's middle, 200 apart
		static void Apart(string popup, params string[] buttons)
		{
			Transform prefab = Popup(popup);
			for (int i = 0; i < buttons.Length; i++)
				prefab.Find(buttons[i]).localPosition = new Vector3(200f * i - 100f * (buttons.Length - 1), -200f, 0f);
		}

		static Transform Popup(string name)
		{
			return Resources.Load<GameObject>(PopupInSceneManager.PREFAB_FOLDER + name).transform;
		}

		// A popup that snaps to the screen's left edge (SnapSidePopup) has the screen's middle this far to its right.
		static float SidePopupMiddle()
		{
			return Screen.width / 2f;
		}

		// Three to a row about the popup's middle (x to its right), 200 across and 150 down; a parent before its children.
		static void Grid(Transform popup, float x, params string[] paths)
		{
			for (int i = 0; i < paths.Length; i++)
				popup.Find(paths[i]).position = new Vector3(x + 200f * (i % 3 - 1), 300f - 150f * (i / 3), 0f);
		}

		// The brief popup pairs its booster buttons with the start-game boosters (three in BoosterManager) by
		// child order; each has its tutorial copy on it.
		static void BriefContent()
		{
			const int StartGameBoosters = 3;
			Transform brief = Popup(PopupType.BriefPopup);
			List<string> controls = new List<string> { "buttonPlay", "buttonClose", "friendPanel/ButtonConnect" };
			for (int i = 0; i < StartGameBoosters; i++)
			{
				brief.Find("Boosters/ButtonBooster" + i).gameObject.AddComponent<ButtonBooster>();
				controls.Add("Boosters/ButtonBooster" + i);
				controls.Add("Boosters/ButtonBooster" + i + "/ButtonTutorial");
			}
			controls.AddRange(FriendSlots(brief));
			Grid(brief, 0f, controls.ToArray());
		}

		// The friend list's rows (MoveMe.Slots): the player's own score, friends' and invitations to friends.
		static string[] FriendSlots(Transform popup)
		{
			const int Slots = 4;
			MoveMe moveMe = popup.Find("friendPanel/MoveMe").gameObject.AddComponent<MoveMe>();
			moveMe.Slots = new FriendSlot[Slots];
			string[] paths = new string[Slots];
			for (int i = 0; i < Slots; i++)
			{
				paths[i] = "friendPanel/MoveMe/Slot" + i;
				moveMe.Slots[i] = popup.Find(paths[i]).gameObject.AddComponent<FriendSlot>();
			}
			return paths;
		}

		// The message bars go on the slider, which lies in the content group to the right of the popup.
		static void MessageCenterContent()
		{
			Transform prefab = Popup(PopupType.MessageCenterPopup);
			MessageCenterPopup popup = prefab.gameObject.AddComponent<MessageCenterPopup>();
			popup.contentGrp = prefab.Find("contentGrp");
			popup.contentGrp.localPosition = new Vector3(SidePopupMiddle(), 0f, 0f);
			popup.Slider = popup.contentGrp.Find("Slider").gameObject.AddComponent<Slider>();
			Grid(prefab, SidePopupMiddle(), "buttonClose", "SelectAll", "Okay");
		}

		// A card per world (and one past the last, which the picker adds once every world is unlocked).
		static void WorldPickerContent()
		{
			Transform prefab = Popup(PopupType.WorldTransitionPopup);
			WorldTransitionPopup popup = prefab.gameObject.AddComponent<WorldTransitionPopup>();
			popup.WorldTransitionSlot = Prefabs("WorldTransitionSlot", 1, typeof(WorldTransitionSlot))[0];
			WorldTransitionSlot card = popup.WorldTransitionSlot.GetComponent<WorldTransitionSlot>();
			card.MapName = new string[Worlds + 1];
			card.MapPicture = new Sprite[Worlds + 1];
			for (int i = 0; i <= Worlds; i++)
			{
				card.MapName[i] = "World " + (i + 1);
				card.MapPicture[i] = Resources.Load<Sprite>("MapPictures/World" + (i + 1));
			}
			Grid(prefab, 0f, "ButtonOK", "ButtonClose", "ButtonLeft", "ButtonRight");
		}

		// GoldStorePopup stacks its offers 130 down from the content group's (250, -50): the group starts them
		// above the popup's middle, so the five offers stay on the screen, clear of the close button.
		static void GoldShopContent()
		{
			Transform prefab = Popup(PopupType.GoldShopPopup);
			prefab.Find("contentGrp").localPosition = new Vector3(-250f, 300f, 0f);
			prefab.Find("closeButton").localPosition = new Vector3(250f, 380f, 0f);
		}

		// The permanent-booster shop: a row per booster BoosterManager offers, in its order (its buy button, price
		// and owned mark); the buy buttons apart.
		static void ShopContent()
		{
			string[] boosters = { "PlusMaxHeart", "GoldIdol", "DiamondIdol", "FastHeartCooldown" };
			Transform prefab = Popup(PopupType.ShopPopup);
			ShopPopup shop = prefab.gameObject.AddComponent<ShopPopup>();
			shop.BuyButtons = new List<Button2D>();
			shop.PriceTexts = new List<TextCtrl>();
			shop.OwnedMarks = new List<Transform>();
			List<string> controls = new List<string> { "buttonClose" };
			foreach (string booster in boosters)
			{
				shop.BuyButtons.Add(prefab.Find(booster + "/buttonBuy").gameObject.GetComponent<Button2D>());
				shop.PriceTexts.Add(prefab.Find(booster + "/Price").gameObject.GetComponent<TextCtrl>());
				shop.OwnedMarks.Add(prefab.Find(booster + "/Owned"));
				controls.Add(booster + "/buttonBuy");
			}
			Grid(prefab, 0f, controls.ToArray());
		}

		// The in-game options: its side bar buttons slide in, and it takes input once its advert group's
		// animator has gone on to "Open".
		static void OptionContent()
		{
			Transform prefab = Popup(PopupType.OptionPopup);
			string[] sideBar = { "buttonHow", "buttonMusic", "buttonSound", "buttonQuit" };
			Grid(prefab, 0f, "buttonClose", "buttonHow", "buttonMusic", "buttonSound", "buttonQuit", "buttonMore", "buttonLanguage", "buttonAds", "buttonDebug");
			SettingSwitches(prefab, "buttonMusic", "buttonSound");
			OptionInGamePopup popup = prefab.gameObject.AddComponent<OptionInGamePopup>();
			popup.sideBarBtns = new List<Button2D>();
			foreach (string button in sideBar)
				popup.sideBarBtns.Add(prefab.Find(button).gameObject.GetComponent<Button2D>());
			AnimatorChain.Add(prefab, "MainAdsGrp/TransformNode", null, "Open");
		}

		static void BuildTitle()
		{
			SceneCamera();
			TitleButtons(Root("TitleScreen", "TitleScreen"));
		}

		// apart on the screen, so that a tap finds one; Settings shows its option buttons above it
		static void TitleButtons(GameObject title)
		{
			string[] options = { "MusicButton", "SoundButton" };
			title.transform.Find("PlayButton").localPosition = new Vector3(Screen.width / 2f, Screen.height * 0.3f, 0f);
			title.transform.Find("LoginButton").localPosition = new Vector3(Screen.width / 2f, Screen.height * 0.15f, 0f);
			title.transform.Find("SettingsButton").localPosition = new Vector3(Screen.width * 0.1f, Screen.height * 0.1f, 0f);
			// the music and sound switches
			Button2D[] buttons = SettingSwitches(title.transform, options[0], options[1]);
			for (int i = 0; i < options.Length; i++)
				buttons[i].transform.localPosition = new Vector3(Screen.width * 0.1f, Screen.height * (0.2f + 0.1f * i), 0f);
			title.GetComponent<TitleScreen>().OptionButtons = buttons;
		}

		// The map of one world: a frame the width of the screen, and a node per level and gate of its chapters
		// ("Map/Chapter<c>/Level<id>", the name giving the node its id), from the bottom up.
		static void BuildMap()
		{
			const float NodeSpacing = 160f;
			GameObject cam = SceneCamera("LevelSelect", "SceneBundleLoader");
			GameObject map = Root("Map");
			// EnvironmentalSound scales its reach by the map's
			map.tag = "Map";
			int world = MapWorld(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			int nodes = 0;
			List<Vector3> path = new List<Vector3>();
			foreach (ChapterData chapter in LevelDataManager.adventureData)
			{
				if (chapter.WorldId != world)
					continue;
				List<int> ids = new List<int>(chapter.LevelIds);
				if (chapter.GateId != 0)
					ids.Add(chapter.GateId);
				if (chapter == LevelDataManager.adventureData[LevelDataManager.adventureData.Count - 1])
					ids.Add(LevelDataManager.ComingSoonNodeId);
				// the chapter's cloud stands amid its nodes: LevelSelect clears its Anim and pans to Anim/Focus (a placeholder)
				Transform cloud = map.transform.Find("Map Obj/Chapter" + chapter.ChapterId + " Cloud");
				cloud.localPosition = new Vector3(Screen.width / 2f, NodeSpacing * (nodes + (ids.Count + 1) / 2f), 0f);
				cloud.Find("Anim").gameObject.AddComponent<Animator>();
				foreach (int id in ids)
				{
					Transform node = map.transform.Find("Chapter" + chapter.ChapterId + "/Level" + id);
					node.gameObject.AddComponent<ButtonWithStar>();
					nodes++;
					node.localPosition = new Vector3(nodes % 2 == 0 ? 484f : 284f, NodeSpacing * nodes, 0f);
					path.Add(node.localPosition);
					// a level node shows its number
					if (id < UserProgress.GATE_ID_BASE && id != LevelDataManager.ComingSoonNodeId)
						node.Find("Anim/Sprite/Text").gameObject.AddComponent<TextMesh>().text = id.ToString();
				}
			}
			// room above the last node for the portal to the next world
			float height = NodeSpacing * (nodes + 2);
			GameObject frame = map.transform.Find("MapFrame").gameObject;
			frame.transform.localPosition = new Vector3(Screen.width / 2f, height / 2f, 0f);
			MapFrame mapFrame = frame.AddComponent<MapFrame>();
			mapFrame.Width = Screen.width;
			mapFrame.MaxWidth = Screen.width;
			mapFrame.Height = height;
			mapFrame.MaxHeight = height;

			MapPath(map.transform, path);
			map.transform.Find("EnvironmentalSound").gameObject.AddComponent<EnvironmentalSound>();

			LevelSelect select = cam.GetComponent<LevelSelect>();
			// a fling slows to a stop within a second or so; the avatar walks to a node in one
			select.MoveFriction = 3f;
			select.IndicatorMovingTime = 1f;
			// world 1 has no world behind it, the last none beyond it
			if (world < Worlds)
				select.ButtonGoForth = Portal(map.transform, "ButtonGoForth", NodeSpacing * (nodes + 1));
			if (world > 1)
				select.ButtonGoBack = Portal(map.transform, "ButtonGoBack", NodeSpacing / 2f);
			MapHud(Root("LevelSelectGUI", "LevelSelectGUI"), cam.transform);
		}

		static ButtonMapPortal Portal(Transform map, string name, float y)
		{
			Transform portal = map.Find(name);
			portal.localPosition = new Vector3(Screen.width / 2f, y, 0f);
			return portal.gameObject.AddComponent<ButtonMapPortal>();
		}

		// NodePath draws its dots through the children of its targets: one target, a point on each node.
		static void MapPath(Transform map, List<Vector3> points)
		{
			Transform holder = map.Find("NodePathPoints");
			for (int i = 0; i < points.Count; i++)
				holder.Find("Point" + i).localPosition = points[i];
			NodePath nodePath = map.Find("NodePath").gameObject.AddComponent<NodePath>();
			nodePath.TargetObjects = new Transform[] { holder };
			nodePath.Dot = Prefabs("PathDot", 1)[0];
			nodePath.SegmentPerCurve = 1;
		}

		// The map's GUI follows the camera a little in front of the map; its controls in screen units, apart.
		// The side bar hangs under BtnOption (ToggleOption sets its heights and switches its boxes); the code adds
		// BtnGooglePlaySignout and, in a debug build, BtnDebug to it.
		static void MapHud(GameObject gui, Transform cam)
		{
			const float Column = 60f;
			const float Top = 900f;
			// LevelSelectGUI.TOTAL_LEFTSIDE_ICON
			const int LeftPanelIcons = 4;
			string[] sideBar = { "BtnSound", "BtnMusic", "BtnHow", "BtnFacebook", "BtnTrophy", "BtnMailToSupport", "BtnGPAchievement", "BtnGooglePlaySignout", "BtnDebug" };
			gui.transform.position = new Vector3(0f, 0f, cam.position.z + 10f);
			FollowObject follow = gui.AddComponent<FollowObject>();
			SetField(follow, "target", cam);
			SetField(follow, "x", true);
			SetField(follow, "y", true);
			LevelSelectGUI hud = gui.GetComponent<LevelSelectGUI>();
			Transform t = gui.transform;
			t.Find("BtnOption").localPosition = new Vector3(Column, Top, 0f);
			hud.sideBarBtns = new List<Button2D>();
			SettingSwitches(t, "BtnMusic", "BtnSound");
			for (int i = 0; i < sideBar.Length; i++)
			{
				Transform button = t.Find(sideBar[i]);
				button.localPosition = new Vector3(Column, Top - 80f * (i + 1), 0f);
				button.gameObject.AddComponent<BoxCollider2D>();
				// (a placeholder's GetComponent grows the button where no switch is)
				Button2D kind = sideBar[i] == "BtnFacebook" ? button.gameObject.AddComponent<Button2DSwitch>() : button.gameObject.GetComponent<Button2D>();
				if (i < sideBar.Length - 2)
					hud.sideBarBtns.Add(kind);
			}
			t.Find("BtnGold").localPosition = new Vector3(Screen.width - Column, Top + 60f, 0f);
			t.Find("BtnShop").localPosition = new Vector3(Screen.width - Column, Top - 60f, 0f);
			t.Find("BtnShop").gameObject.AddComponent<Button2DMultiIdle>();
			t.Find("BtnMail").localPosition = new Vector3(Screen.width - Column, Top - 180f, 0f);
			// UpdateLayout lays the more-apps button at its parent's bottom-right corner; the parent stands in from the
			// screen's, so that the button is on the screen
			Transform corner = t.Find("MoreAppsCorner");
			corner.localPosition = new Vector3(-Column, Column, 0f);
			hud.ChartBoostMoreAppButton = corner.Find("ChartBoostMoreAppButton").gameObject.AddComponent<Button2D>();
			// the offers' icons go on the left panel's package slots, in a column beside the side bar (UpdateLayout
			// sets the panel at the screen's top-left corner)
			for (int i = 1; i <= LeftPanelIcons; i++)
				t.Find("LeftPanel/Anim/Package_" + i).localPosition = new Vector3(Column + 100f, Top - 110f * (i - 1) - Screen.height, 0f);
			// the normal and the extra heart bar take turns at the top (UpdateSwitchHeartBar)
			hud.HeartBarUI = HeartBarAt(t.Find("HeartBarUI"), typeof(HeartBar));
			hud.HeartBarExtraUI = (HeartBarExtra)HeartBarAt(t.Find("HeartBarExtraUI"), typeof(HeartBarExtra));
			hud.NormalHeartBar = hud.HeartBarUI.transform;
			hud.ExtraHearBar = hud.HeartBarExtraUI.transform;
		}

		static HeartBar HeartBarAt(Transform bar, Type kind)
		{
			bar.localPosition = new Vector3(Screen.width / 2f, Screen.height - 64f, 0f);
			bar.Find("AddHeartsButton").localPosition = new Vector3(150f, 0f, 0f);
			HeartSlots(bar.Find("HeartGroup"));
			return (HeartBar)bar.gameObject.AddComponent(kind);
		}

		// A serialized field private to its class, as the scene sets it.
		static void SetField(Component c, string field, object value)
		{
			c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(c, value);
		}

		// The later worlds' maps come in their asset bundles: loadable once a bundle holding one has loaded.
		static void BundleMaps()
		{
			for (int i = 2; i <= Worlds; i++)
			{
				string name = "LevelSelect" + i;
				Engine.RegisterBundleScene(name, delegate { Build(name, BuildMap); });
			}
		}

		// "LevelSelect3" is world 3
		static int MapWorld(string scene)
		{
			int world;
			return int.TryParse(scene.Substring("LevelSelect".Length), out world) ? world : 1;
		}

		// A heart bar shows its hearts by child index, up to the extra-lives maximum.
		static void HeartSlots(Transform group)
		{
			const int Slots = 8;
			for (int i = 1; i <= Slots; i++)
				group.Find("Heart" + i);
		}

		// The board's layers are found by name (GameObject.Find); its pools by their exact names; the HUD pairs
		// its four booster buttons with the boosters by child order.
		static void BuildGame()
		{
			SceneCamera("GameSceneManager");
			// before the board, which takes a pool in its Awake
			GameObject pools = Root("Pools");
			foreach (string pool in new string[] { "TilePool", "CubePool", "BonusCubePool", "FingerPool", "ConsequencePool", "LinePath" })
				Pool(pools.transform, pool);
			GameObject elements = Root("GameScreenElements", "BoardManager", "CubeManager", "TutorialManager");
			foreach (string layer in new string[] { "1_BoardTile", "3_Cubes", "4_Bombs", "05_LinePath", "6_Consequence", "7_FingerIndicator" })
				elements.transform.Find(layer);
			// tiles: plain, objective, mask; portals: in, out
			BoardManager board = elements.GetComponent<BoardManager>();
			board.TilePrefab = Prefabs("Tile", 3, typeof(SpriteRenderer));
			// the board hit-tests touches on the tiles' boxes: the art is 128 square, a cell (80) at the board's 0.625 scale
			foreach (Transform tile in board.TilePrefab)
				tile.gameObject.AddComponent<BoxCollider>().size = new Vector3(128f, 128f, 1f);
			board.PortalPrefab = Prefabs("Portal", 2);
			GameHud(Root("GUIManager", "GUIManager").transform);
			Boss(elements);
		}

		// As GUIManager.UpdateLayout lays a portrait screen: the four boosters along the bottom from x 108 to 528
		// (each with its tutorial copy above it, below the board), the pause button at the bottom right.
		static void GameHud(Transform gui)
		{
			for (int i = 0; i < 4; i++)
			{
				Transform booster = gui.Find("boosterGUI/Anim/ButtonBooster" + i);
				booster.gameObject.AddComponent<ButtonBooster>();
				booster.localPosition = new Vector3(108f + 140f * i, 40f, 0f);
				booster.Find("ButtonTutorial").localPosition = new Vector3(40f, 50f, 0f);
			}
			Transform pause = gui.Find("ButtonPause");
			pause.localPosition = new Vector3(Screen.width - 60f, 60f, 0f);
			pause.localScale = new Vector3(1.2f, 1.2f, 1f);
		}

		// The board's boss (a BossManager beside it) is the monkey king, hidden until a boss level shows it.
		static void Boss(GameObject board)
		{
			Transform king = board.transform.Find("Boss");
			board.AddComponent<GameScenes.Data.Board.Interface.BossManager>().Boss = king.gameObject.AddComponent<MonkeyKingBhv>();
			king.gameObject.SetActive(false);
		}

		// A pool registers under poolName when it wakes, which is after the scene is built.
		static void Pool(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.AddComponent<PathologicalGames.SpawnPool>().poolName = name;
		}

		// Blank prefabs (assets outside the scene), with the components their users read off every clone.
		static Transform[] Prefabs(string name, int count, params Type[] components)
		{
			Transform[] prefabs = new Transform[count];
			for (int i = 0; i < count; i++)
			{
				prefabs[i] = Resources.Load<Transform>("ScenePrefabs/" + name + i);
				foreach (Type type in components)
					prefabs[i].gameObject.AddComponent(type);
			}
			return prefabs;
		}

		// The loading screen's mini-game: cubes of the plain colours fall from the top of the screen to its bottom.
		static void BuildLoader()
		{
			GameObject pools = Root("Pools");
			Pool(pools.transform, "CubePool");
			GameObject cam = SceneCamera("InGameLoaderScreen", "LoaderGameManager");
			// a tap hits a cube in its box: the cube art's 128 square, at the cubes' scale of 1
			const float CubeSize = 128f;
			Transform[] cubes = Prefabs("LoaderCube", (int)CubeType.StandardCube6, typeof(BoxCollider2D));
			foreach (Transform cube in cubes)
				cube.GetComponent<BoxCollider2D>().size = new Vector2(CubeSize, CubeSize);
			cam.GetComponent<LoaderGameManager>().CubePrefab = cubes;
			cam.transform.Find("StartPoint").localPosition = new Vector3(0f, Screen.height, 0f);
			// a cube falls until its box is below the screen, and so leaves the bottom trigger
			cam.transform.Find("FinishPoint").localPosition = new Vector3(0f, -CubeSize, 0f);
			// Continue at the bottom of the screen, apart from the mini-game's cubes
			cam.transform.Find("ButtonContinue").localPosition = new Vector3(Screen.width / 2f, Screen.height * 0.1f, 1000f);
			// the bar's label: the percentage loaded
			SetField(Root("LoaderBar", "LoaderBarBhv").GetComponent<LoaderBarBhv>(), "textFormat", "<percent>%");
			LoaderTriggers();
		}

		// The mini-game's scenery (SceneObjectConlider), triggers the falling cubes pass: a tree on either side, which
		// shakes and drops leaves, and a band at the screen's bottom (below Continue) that a missed cube leaves; the band
		// reaches past the screen's sides, as far as a cube drifts (100).
		static void LoaderTriggers()
		{
			LoaderTrigger("TreeLeft", true, new Vector3(100f, 500f, 0f), new Vector2(200f, 300f));
			LoaderTrigger("TreeRight", true, new Vector3(Screen.width - 100f, 650f, 0f), new Vector2(200f, 300f));
			LoaderTrigger("BottomTrigger", false, new Vector3(Screen.width / 2f, 40f, 0f), new Vector2(Screen.width + 200f, 50f));
		}

		static void LoaderTrigger(string name, bool tree, Vector3 position, Vector2 size)
		{
			GameObject go = Root(name, "SceneObjectConlider");
			go.transform.position = position;
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = size;
			box.isTrigger = true;
			SceneObjectConlider scenery = go.GetComponent<SceneObjectConlider>();
			scenery.IsTreeObject = tree;
			// its one clip, which a hit plays
			scenery.Animation = go.AddComponent<Animation>();
			scenery.Animation.Play(name);
		}

		static void BuildAdvent()
		{
			SceneCamera();
			Console.WriteLine("[Player] scene HalloweenAdvent: no class of the game holds it; a camera only");
		}

		static void Build(string scene, Action build)
		{
			missing.Clear();
			built.Clear();
			Console.WriteLine("[Player] scene " + scene);
			build();
			Wire();
			if (missing.Count > 0)
				Console.WriteLine("[Player] scene " + scene + ": not in the Game assembly yet: " + string.Join(", ", missing.ToArray()));
		}

		// The scene's camera, as 2D Toolkit sets it: orthographic, its view's bottom-left at the origin, 1000 in front.
		static GameObject SceneCamera(params string[] components)
		{
			GameObject go = Root("Main Camera", components);
			go.tag = "MainCamera";
			go.transform.position = new Vector3(0f, 0f, -1000f);
			go.AddComponent<Camera>();
			return go;
		}

		static GameObject Root(string name, params string[] components)
		{
			GameObject go = Engine.Placeholder(name);
			built.Add(go);
			foreach (string typeName in components)
			{
				Type type = GameType(typeName);
				if (type == null)
					missing.Add(typeName);
				else if (typeof(Component).IsAssignableFrom(type))
					go.AddComponent(type);
			}
			return go;
		}

		// A scene's references between its own components, as the scene file holds them.
		static void Wire()
		{
			List<Component> all = new List<Component>();
			foreach (GameObject go in built)
				all.AddRange(go.GetComponentsInChildren<Component>(true));
			foreach (Component c in all)
			{
				for (Type t = c.GetType(); t != null && t.Assembly.GetName().Name == "Game"; t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(HideInInspector), true) || leftEmpty.Contains(f))
							continue;
						if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Transform) || (object)f.GetValue(c) != null)
							continue;
						// a child named after the field is the scene's own content for it
						if (HasChild(c.transform, f.Name))
							continue;
						List<Component> matches = all.FindAll(delegate(Component other) { return other != c && f.FieldType.IsInstanceOfType(other); });
						if (matches.Count == 1)
							f.SetValue(c, matches[0]);
					}
				}
			}
		}

		// The scene leaves it empty: neither a placeholder nor a reference fills it.
		static void LeaveEmpty(Type type, string field)
		{
			Engine.LeaveEmpty(type, field);
			leftEmpty.Add(type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
		}

		// Transform.Find would grow the child on a placeholder.
		static bool HasChild(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				if (parent.GetChild(i).name == name)
					return true;
			}
			return false;
		}

		// The effects the code plays by number, not by the lists' enums: the title's intro (1001), the gold popups (1005,
		// 1010), the board (3005, 3024, 3039, 3041, 4011-4014), the fail popup (3037), a tapped loader cube (3042-3046),
		// falling leaves (3047-3050), and the board's AudioEnum, AudioLibrary and GameSoundList (5001-5202).
		static readonly int[] NumberedSounds = { 1001, 1005, 1010, 3005, 3024, 3037, 3039, 3041, 3042, 3043, 3044, 3045, 3046,
			3047, 3048, 3049, 3050, 4011, 4012, 4013, 4014, 5001, 5002, 5003, 5004, 5005, 5006, 5101, 5102, 5201, 5202 };

		// AudioManager indexes its music by BGM and its effects by their enums: a blank clip for each value, and for each
		// numbered one, in the list of its thousands (CommonSounds 1000s, AdventureSounds 2000s...).
		static void BlankSounds(GameObject holder)
		{
			Type managerType = GameType("AudioManager");
			Component manager = managerType == null ? null : holder.GetComponent(managerType);
			Type bgm = GameType("BGM");
			if (manager == null)
				return;
			HashSet<int> used = new HashSet<int>();
			int list = 0;
			foreach (FieldInfo f in managerType.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!f.FieldType.IsArray)
					continue;
				Type item = f.FieldType.GetElementType();
				if (item == typeof(AudioClip) && bgm != null && bgm.IsEnum)
				{
					List<AudioClip> clips = new List<AudioClip>();
					foreach (object value in Enum.GetValues(bgm))
					{
						int index = Convert.ToInt32(value);
						while (index >= 0 && clips.Count <= index)
							clips.Add(null);
						if (index >= 0)
							clips[index] = Clip(value.ToString());
					}
					f.SetValue(manager, clips.ToArray());
					continue;
				}
				FieldInfo key = item.GetField("SFXEnum");
				if (key == null || !key.FieldType.IsEnum)
					continue;
				List<object> values = new List<object>();
				foreach (object value in Enum.GetValues(key.FieldType))
					values.Add(value);
				list++;
				foreach (int id in NumberedSounds)
				{
					if (id / 1000 == list)
						values.Add(Enum.ToObject(key.FieldType, id));
				}
				List<object> sounds = new List<object>();
				foreach (object value in values)
				{
					// all effect enums share one key space in AudioManager
					if (!used.Add(Convert.ToInt32(value)))
						continue;
					object sound = Activator.CreateInstance(item);
					key.SetValue(sound, value);
					item.GetField("Name").SetValue(sound, value.ToString());
					item.GetField("Audio").SetValue(sound, Clip(value.ToString()));
					sounds.Add(sound);
				}
				Array array = Array.CreateInstance(item, sounds.Count);
				for (int i = 0; i < sounds.Count; i++)
					array.SetValue(sounds[i], i);
				f.SetValue(manager, array);
			}
		}

		static AudioClip Clip(string name)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			return clip;
		}

		// By simple name, whatever namespace its writer gave it.
		static Type GameType(string name)
		{
			if (gameTypes == null)
			{
				gameTypes = new Dictionary<string, Type>();
				Type[] types;
				try
				{
					types = Assembly.Load("Game").GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				catch (System.IO.IOException e)
				{
					Console.WriteLine("[Player] no Game assembly: " + e.Message);
					types = new Type[0];
				}
				foreach (Type t in types)
				{
					if (t != null && !t.IsNested && (!gameTypes.ContainsKey(t.Name) || t.Namespace == null))
						gameTypes[t.Name] = t;
				}
			}
			Type found;
			gameTypes.TryGetValue(name, out found);
			return found;
		}
	}
}
