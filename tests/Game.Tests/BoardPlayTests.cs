using System.Collections.Generic;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;
using Xunit;

// Levels played through the game scene as the player drives it: the drag limits that bite within a
// drag and not beyond it, and the rules that decide a level.
public class BoardPlayTests : ServerTestBase
{
	public BoardPlayTests() : base(false)
	{
	}

	// The game scene on level id, its board waiting for the player.
	static BoardManager play(int id)
	{
		Player.Scenes.Register();
		Engine.LoadFirstScene(Player.Scenes.First);
		// a new player is taken to level 1; from there, as the map starts a level
		RunUntil(() => GameSceneManager.inst != null && !SceneManager.inst.IsFading());
		LevelDataManager.SelectLevelById(id);
		SceneManager.inst.LoadScene(0f, "GameScreen", false, true);
		// the level's goal shows first: a tap dismisses the intro flyer, the brief message closes by itself
		RunUntil(() => GameSceneManager.inst != null && GameSceneManager.inst.CurrentLevelData != null && GameSceneManager.inst.CurrentLevelData.id == id
			&& PopupInSceneManager.inst.GetPopupByType("IntroFlyerPopup") != null && !SceneManager.inst.IsFading());
		Player.Program.Drag(Vector2.zero, Vector2.zero, 0);
		RunUntil(() => GameSceneManager.IsRunning);
		BoardManager board = GameSceneManager.CurrentBoardManager;
		waitForPlayer(board);
		return board;
	}

	// Waiting for the player ten frames running (a move comes back to waiting more than once).
	static void waitForPlayer(BoardManager board)
	{
		int frames = 0;
		RunUntil(() => (frames = board.GetCurrentGameState() == Match3Flow.GameState.WaitForUserInput && board.EnableRecieveTouchInput ? frames + 1 : 0) >= 10);
	}

	static Vector2 screen(GenericBoardTileData tile)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(tile.TileSceneObject.position);
		return new Vector2(point.x, point.y);
	}

	[Fact]
	public void ADragHeldPastLevelFoursTimeLimitGoesBackAndTheNextDragIsTaken()
	{
		BoardManager board = play(4);
		List<List<GenericBoardTileData>> tiles = board.GetCurrentBoardData().TileList;
		// on the second cell by 2.5 s, still dragging at 10 s: the 5-second limit lets the cube go
		Player.Program.Drag(screen(tiles[0][0]), screen(tiles[0][2]), 600);
		waitForPlayer(board);
		Assert.Equal(25f, board.GameConstraint);

		Player.Program.Drag(screen(tiles[6][0]), screen(tiles[6][1]), 10);
		waitForPlayer(board);
		Assert.Equal(24f, board.GameConstraint);
	}

	[Fact]
	public void LevelThreesAreaLimitTakesADragFarFromTheFirst()
	{
		BoardManager board = play(3);
		List<List<GenericBoardTileData>> tiles = board.GetCurrentBoardData().TileList;
		Player.Program.Drag(screen(tiles[0][0]), screen(tiles[0][1]), 10);
		waitForPlayer(board);
		// six cells from where the first drag started, three being the area
		Player.Program.Drag(screen(tiles[6][6]), screen(tiles[6][5]), 10);
		waitForPlayer(board);
		Assert.Equal(2, board.MoveUsed);
	}

	[Fact]
	public void LevelTwosTileLimitHoldsWhenTheFingerRunsOnPastIt()
	{
		BoardManager board = play(2);
		List<List<GenericBoardTileData>> tiles = board.GetCurrentBoardData().TileList;
		// a U along row 1 and back under it, a frame a leg, still held: the jumps go by the auto path,
		// which carries the cube only the limit's four, and the step it refuses moves nothing
		GenericCube refused = tiles[2][2].GetCubeData(TileLayer.Mid);
		Player.Program.SetTouch(screen(tiles[1][0]), TouchPhase.Began);
		Engine.Step();
		foreach (GenericBoardTileData tile in new[] { tiles[1][1], tiles[1][3], tiles[2][1] })
		{
			Player.Program.SetTouch(screen(tile), TouchPhase.Moved);
			Engine.Step();
		}
		Assert.Equal(5, board.PathList.Count);
		Assert.Same(refused, tiles[2][2].GetCubeData(TileLayer.Mid));
	}

	[Fact]
	public void LevelTensBossIsBeatenOnlyWhenEachColourMeetsItsOwnTarget()
	{
		BoardManager board = play(10);
		BossManager boss = board.GetComponent<BossManager>();
		// Ruby and Emerald, 15 each
		boss.CollectCube(CubeType.Emerald, 30);
		boss.CollectCube(CubeType.Ruby, 14);
		Assert.False(board.ObjectiveCleared());
		boss.CollectCube(CubeType.Ruby, 1);
		Assert.True(board.ObjectiveCleared());
	}

	[Fact]
	public void LevelFourIsWonOnceItsMudIsCleared()
	{
		BoardManager board = play(4);
		Assert.False(board.ObjectiveCleared());
		foreach (List<GenericBoardTileData> row in board.GetCurrentBoardData().TileList)
			foreach (GenericBoardTileData tile in row)
				tile.SetCubeData(TileLayer.Bottom, null);
		Assert.True(board.ObjectiveCleared());
	}

	[Fact]
	public void BonusTimeSetsOffASuperBombThatNothingStandsOn()
	{
		BoardManager board = play(2);
		GenericBoardTileData tile = board.GetCurrentBoardData().TileList[3][3];
		CubeManager.inst.DeSpawnCube(tile.GetCubeData(TileLayer.Mid));
		tile.SetCubeData(TileLayer.Mid, null);
		CubeManager.inst.SpawnCubeInTile(CubeType.SuperTileBomb, tile);
		Assert.False(board.ProcessBonusSequence());
		Assert.True(board.IsProcessingBombList());
	}

	[Fact]
	public void ACageBrokenOnLevelThreeCountsOnTheGoalPanel()
	{
		BoardManager board = play(3);
		List<List<GenericBoardTileData>> tiles = board.GetCurrentBoardData().TileList;
		TextCtrl cagesLeft = GameObject.Find("GUIManager").GetComponentInChildren<ObjectiveDisplay>().TextCounterList[0];
		Assert.Equal("3", cagesLeft.Text);
		tiles[3][2].GetCubeData(TileLayer.Top).InDirectDestroy();
		// the next move's resolving takes the cage off the board
		Player.Program.Drag(screen(tiles[0][0]), screen(tiles[0][1]), 10);
		RunUntil(() => cagesLeft.Text != "3");
	}

	[Fact]
	public void ABrokenRegrowthCageOnLevelSevenTakesACubeAndGrowsBackOverIt()
	{
		BoardManager board = play(7);
		List<List<GenericBoardTileData>> tiles = board.GetCurrentBoardData().TileList;
		GenericBoardTileData caged = tiles[3][2];
		// broken as the next move resolves
		caged.GetCubeData(TileLayer.Top).InDirectDestroy();
		Player.Program.Drag(screen(tiles[0][0]), screen(tiles[0][1]), 10);
		waitForPlayer(board);
		Assert.False(RegrowCageManager.GetInstance().IsRegrowCageIsActive(caged.PositionInBoard));

		// the cube under it cleared by the move after: another falls in, and the cage grows back over
		// it (a run beside it, as the board refills, may put that off a move)
		caged.GetCubeData(TileLayer.Mid).InDirectDestroy();
		for (int i = 0; i < 3 && !RegrowCageManager.GetInstance().IsRegrowCageIsActive(caged.PositionInBoard); i++)
		{
			Player.Program.Drag(screen(tiles[0][6 - i]), screen(tiles[0][5 - i]), 10);
			waitForPlayer(board);
		}
		Assert.NotNull(caged.GetCubeData(TileLayer.Mid));
		Assert.True(RegrowCageManager.GetInstance().IsRegrowCageIsActive(caged.PositionInBoard));
	}

	[Fact]
	public void ACubePickedUpWhileTheBoardStillResolvesIsPutBackWithNothingLeftBehind()
	{
		BoardManager board = play(1);
		List<List<GenericBoardTileData>> tiles = board.GetCurrentBoardData().TileList;
		// the tutorial's move: three Rubies (goals) fly to the panel, leaving holes in row 3
		Player.Program.Drag(screen(tiles[3][2]), screen(tiles[3][3]), 10);
		// the Emerald over a hole pressed while the Rubies still fly, and held for two seconds
		Player.Program.Drag(screen(tiles[2][1]), screen(tiles[2][1]), 120);
		waitForPlayer(board);
		Assert.False(board.IsHoldingCubeExist());
		foreach (List<GenericBoardTileData> row in tiles)
			foreach (GenericBoardTileData tile in row)
				Assert.NotNull(tile.GetCubeData(TileLayer.Mid).SceneObject);
	}
}
