/*
 * Plays the title, map, brief and settings for a returning player. The progress is written to
 * NO_ACCOUNT local storage before Main starts, while the game still holds a new player's progress.
 * startToTheTitle and startToTheMap boot the player's scenes and wait for a settled screen. tap
 * turns a scene object's world position into a zero-length drag at that screen point. Anything
 * that changes saved data, such as noSearchAtTheGate or a saved start booster, has to run before
 * startToTheMap, because Main reads the file as it starts.
 */
using System.Collections.Generic;
using NorneRel;
using NorneRel.Account;
using UnityEngine;
using Xunit;

// The map, the brief and the settings, for a returning player whose saved progress is made before Main
// starts (the game still holding a new player's, as on a restart): levels 1 to 5 won (1 to 3 stars), gate 10002 holding
// two of its three map pieces, and a search that has found the third.
public class MapFlowTests : ServerTestBase
{
	public MapFlowTests() : base(false)
	{
		// No account manager is set, and the progress below goes to the NO_ACCOUNT storage.
		Services.SetService<IAccountManager>(null);
		LevelDataManager.Init(TALRORALevelDataLoaderDelegate.LoadLevelDataPack);
		// Level data and the handler are set up first, as the game holds them before Main runs.
		UserProgressHandler.GetInstance().Initialize(LevelDataManager.adventureData, LevelDataManager.levelDataPack);
		PlayerProgress saved = new PlayerProgress();
		for (int id = 1; id <= 5; id++)
			saved.Levels.Add(new JungleCubes.UserLevel() { NodeId = id, Star = 1 + id % 3 });
		// Gate 10001 has all the pieces it needs, so chapter 2 is open. Gate 10002 has two of
		// three.
		saved.Gates.Add(new JungleCubes.UserGate() { NodeId = 10001, BoughtMapPieces = UserProgressController.MAP_PIECES_TO_PASS });
		saved.Gates.Add(new JungleCubes.UserGate() { NodeId = 10002, BoughtMapPieces = 2 });
		// A finished search with a true result is the one that found the third piece of 10002.
		saved.Lotto = new LottoResult() { Status = LottoResult.LottoStatus.Finished, Result = true };
		new LocalStorage(LocalStorage.NO_ACCOUNT).SaveUserData(saved, UserProgressHandler.PROGRESS_FILE);
	}

	/// <summary>
	/// Read through the handler each time, so it gives whichever controller the game has set up
	/// since.
	/// </summary>
	static UserProgressController progress
	{
		get { return UserProgressHandler.GetInstance().Controller; }
	}

	static void startToTheTitle()
	{
		Player.Scenes.Register();
		Engine.LoadFirstScene(Player.Scenes.First);
		RunUntil(() => Main.inst != null && Main.inst.CanShowPlayButton);
	}

	static void startToTheMap()
	{
		startToTheTitle();
		Main.inst.PlayButtonPressed(true);
		// Waits for LevelSelect1 in the Normal state, so later taps land on a settled map.
		RunUntil(() => SceneManager.inst.currentSceneName == "LevelSelect1" && SceneManager.inst.state == SceneManager.ScenceState.Normal);
	}

	// no search waiting at the gate, so that the map opens on nothing
	static void noSearchAtTheGate()
	{
		LocalStorage storage = new LocalStorage(LocalStorage.NO_ACCOUNT);
		PlayerProgress saved = storage.LoadUserData<PlayerProgress>(UserProgressHandler.PROGRESS_FILE, false);
		saved.Lotto = new LottoResult();
		storage.SaveUserData(saved, UserProgressHandler.PROGRESS_FILE);
	}

	static void tap(string path)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(GameObject.Find(path).transform.position);
		// The same start and end point with no duration makes the drag a tap.
		Player.Program.Drag(new Vector2(point.x, point.y), new Vector2(point.x, point.y), 0);
	}

	[Fact]
	public void TheLastMapPieceFoundOpensTheGateAndTheNextChaptersFirstLevel()
	{
		startToTheMap();

		tap("Map/Chapter2/Level10002");
		RunUntil(() => PopupInSceneManager.inst.GetPopupByType(PopupType.BriefPopup) != null);
		// The found piece leaves none needed, and the brief opens on level 6, beyond the gate.
		Assert.Equal(0, progress.GetMapPieceNeededToPass(10002));
		Assert.Equal(6, LevelDataManager.GetSelectedLevelData().id);

		// the map built again stands the avatar on level 6, the furthest node, not on the passed gate
		LevelSelect map = LevelSelect.GetInstance();
		SceneManager.inst.LoadScene("LevelSelect", false, true);
		// Compares against the old instance, so the wait cannot end on the map that is being
		// replaced.
		RunUntil(() => LevelSelect.GetInstance() != map && SceneManager.inst.state == SceneManager.ScenceState.Normal);
		Vector3 avatar = GameObject.Find("Map/UserIndPrefab(Clone)").transform.position;
		Vector3 level6 = GameObject.Find("Map/Chapter3/Level6").transform.position;
		// Compared in x and y only, ignoring depth.
		Assert.Equal(new Vector2(level6.x, level6.y), new Vector2(avatar.x, avatar.y));
	}

	[Fact]
	public void MapNodesShowTheirSavedStarsAndLockedOnesNone()
	{
		startToTheMap();
		Assert.Equal(2, starsShown("Chapter1/Level1"));
		Assert.Equal(3, starsShown("Chapter1/Level2"));
		Assert.Equal(0, starsShown("Chapter3/Level6"));
	}

	static int starsShown(string node)
	{
		GameObject stars = GameObject.Find("Map/" + node + "/Anim/Star");
		int shown = 0;
		// A node with no Star object counts as zero stars.
		for (int i = 0; stars != null && i < stars.transform.childCount; i++)
			shown += stars.transform.GetChild(i).gameObject.activeSelf ? 1 : 0;
		return shown;
	}

	[Fact]
	public void AnInGameBoosterWithTooLittleGoldOpensTheGoldShop()
	{
		startToTheMap();
		bool? paid = null;
		BoosterManager.inst.UseBooster(BoosterTypeDef.ShuffleBoard, delegate (bool result) { paid = result; }, Analytics.ScreenType.GameScreen);
		// The callback is not called; the gold shop opens instead.
		Assert.Null(paid);
		Assert.NotNull(PopupInSceneManager.inst.GetPopupByType(PopupType.GoldShopPopup));
	}

	[Fact]
	public void AStartBoosterChosenBeforeARestartIsChosenAgainOnTheBrief()
	{
		// Saved before the game starts, as a choice made before a restart would be.
		SelectedBoosterUtil.SaveSelectedBooster(5, new List<BoosterTypeDef> { BoosterTypeDef.Random_Line_Tilebombs });
		startToTheMap();
		CYROTO.GoldStore.GiveGold(500);

		LevelDataManager.SelectLevelById(5);
		PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup, "LevelSelectGUI");
		// One frame for the brief to set up and pick its boosters.
		Engine.Step();
		Assert.Equal(new List<BoosterTypeDef> { BoosterTypeDef.Random_Line_Tilebombs }, BoosterManager.inst.GetStartGameBooster());
	}

	[Fact]
	public void TheBoosterShopSellsTheHeartBucketOnceAndTheMapShowsItsExtraHearts()
	{
		noSearchAtTheGate();
		startToTheMap();
		CYROTO.GoldStore.GiveGold(1000);
		tap("LevelSelectGUI/BtnShop");
		GameObject buy = GameObject.Find("Main Camera/ShopPopup/PlusMaxHeart/buttonBuy");
		// The button's screen point is kept for the second tap below.
		Vector3 point = Camera.main.WorldToScreenPoint(buy.transform.position);

		tap("Main Camera/ShopPopup/PlusMaxHeart/buttonBuy");
		// 1000 - 700 left: the heart bucket cost 300.
		Assert.Equal(700, CYROTO.GoldStore.GetGoldLeft());
		Assert.Contains("PlusMaxHeart", progress.GetPermanentBoosters());
		// owned: a second tap there buys nothing
		Player.Program.Drag(new Vector2(point.x, point.y), new Vector2(point.x, point.y), 0);
		Assert.Equal(700, CYROTO.GoldStore.GetGoldLeft());

		tap("Main Camera/ShopPopup/buttonClose");
		// Closing the shop shows the extra-heart bar in place of the normal one.
		Assert.True(LevelSelectGUI.GetInstance().ExtraHearBar.gameObject.activeSelf);
		Assert.False(LevelSelectGUI.GetInstance().NormalHeartBar.gameObject.activeSelf);
	}

	[Fact]
	public void AFastMapDragMovesTheCameraWithTheFingerWhileItIsHeld()
	{
		noSearchAtTheGate();
		startToTheMap();
		// Sixty frames for the map to settle before the camera's start is read.
		Engine.Step(60);
		float start = Camera.main.transform.position.y;
		// 40 px a frame down, a drag and not a tap: the camera goes up as far, and no slide adds to it
		Player.Program.SetTouch(new Vector2(384, 700), TouchPhase.Began);
		Engine.Step();
		for (int i = 1; i <= 5; i++)
		{
			Player.Program.SetTouch(new Vector2(384, 700 - 40 * i), TouchPhase.Moved);
			Engine.Step();
		}
		float held = Camera.main.transform.position.y;
		Player.Program.SetTouch(new Vector2(384, 500), TouchPhase.Ended);
		Engine.Step();
		// held is read before the Ended step, so any slide after release is not counted: five
		// moves of 40 px give 200.
		Assert.Equal(start + 200, held, 0.01);
	}

	[Fact]
	public void HowToPlaysOkGivesTheBackKeyBackToTheMap()
	{
		noSearchAtTheGate();
		startToTheMap();
		tap("LevelSelectGUI/BtnOption");
		tap("LevelSelectGUI/BtnHow");
		// Lets the popup open before its OK is tapped.
		Engine.Step(60);
		tap("Main Camera/HowToPlayPopup/ButtonOk");
		Assert.Equal(SceneStateManager.SceneStateType.AdventureScene, SceneStateManager.CurrentScene);
	}

	[Fact]
	public void TheTitlesMusicSwitchTurnsTheMusicOffAndKeepsItOff()
	{
		startToTheTitle();
		tap("TitleScreen/SettingsButton");
		// Lets the settings panel open before the music switch is tapped.
		Engine.Step(30);
		tap("TitleScreen/MusicButton");

		Assert.Equal(0f, AudioManager.inst.audioSourceBGM.volume);
		// Reloaded from storage, so the asserts check the saved setting. Sound stays on.
		GameSetting.LoadGameSetting();
		Assert.False(GameSetting.inst.musicOn);
		Assert.True(GameSetting.inst.soundOn);
	}
}
