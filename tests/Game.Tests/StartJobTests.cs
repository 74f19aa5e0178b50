using System;
using System.Collections.Generic;
using System.Linq;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;
using Xunit;

// The start job: the player's first scene runs Main, and a new player lands in level 1's game; and
// there a drag makes a move.
public class StartJobTests : ServerTestBase
{
	public StartJobTests() : base(false)
	{
	}

	[Fact]
	public void ANewPlayerLandsInLevelOnesGameWithItsBoardDealtAsTheLevelFileSays()
	{
		Player.Scenes.Register();
		Engine.LoadFirstScene(Player.Scenes.First);
		startLevel();

		TALRORALevelData level = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
		Assert.Equal(1, level.id);
		Assert.Equal("1-1", level.boardName);
		Assert.Equal("GameScreen", SceneManager.inst.currentSceneName);
		Assert.Equal(1, UserProgressHandler.GetInstance().Controller.GetLevelPlayCount(1));

		BoardData board = GameSceneManager.CurrentBoardManager.GetCurrentBoardData();
		BoardData file = BoardDataFilesUtil.LoadBoardDataFromFile(level.boardName);
		List<int> colours = file.RandomCubeChanceList.Where(c => c.GenerateChance > 0).Select(c => c.Type).ToList();
		Assert.Equal(file.TileList.Count, board.TileList.Count);
		int cubes = 0;
		for (int y = 0; y < file.TileList.Count; y++)
		{
			Assert.Equal(file.TileList[y].Count, board.TileList[y].Count);
			for (int x = 0; x < file.TileList[y].Count; x++)
			{
				GenericBoardTileData expected = file.TileList[y][x];
				GenericBoardTileData tile = board.TileList[y][x];
				Assert.Equal(expected.GetType(), tile.GetType());
				Assert.NotNull(tile.TileSceneObject);
				foreach (TileLayer layer in new TileLayer[] { TileLayer.TileBomb, TileLayer.Top, TileLayer.Mid, TileLayer.Bottom })
				{
					GenericCube cube = tile.GetCubeData(layer);
					Assert.Equal(expected.GetCubeData(layer) == null, cube == null);
					if (cube == null)
						continue;
					// the file's cells are random cubes of its colours
					Assert.Contains((int)cube.Type, colours);
					Assert.True(cube.SceneObject.gameObject.activeInHierarchy);
					cubes++;
				}
			}
		}
		// a 7 x 7 board
		Assert.Equal(49, cubes);
	}

	[Fact]
	public void ADragOnLevelOnesBoardSwapsTwoCubesClearsTheRunItMakesAndRefills()
	{
		Player.Scenes.Register();
		Engine.LoadFirstScene(Player.Scenes.First);
		startLevel();
		BoardManager board = GameSceneManager.CurrentBoardManager;
		RunUntil(() => board.GetCurrentGameState() == Match3Flow.GameState.WaitForUserInput);
		List<List<GenericBoardTileData>> tiles = board.GetCurrentBoardData().TileList;

		// two side-by-side cubes whose swap lines up three of a colour
		GenericBoardTileData from = null, to = null;
		for (int y = 0; y < tiles.Count && to == null; y++)
			for (int x = 0; x < tiles[y].Count && to == null; x++)
				foreach (GenericBoardTileData next in new GenericBoardTileData[] { x + 1 < tiles[y].Count ? tiles[y][x + 1] : null, y + 1 < tiles.Count ? tiles[y + 1][x] : null })
					if (next != null && to == null && (lines(tiles, tiles[y][x], next) || lines(tiles, next, tiles[y][x])))
					{
						from = tiles[y][x];
						to = next;
					}
		Assert.NotNull(to);
		Player.Program.Drag(screen(from), screen(to), 10);

		RunUntil(() => board.GetCurrentGameState() == Match3Flow.GameState.WaitForUserInput && tiles.All(row => row.All(rests)));
		Assert.Equal(19f, board.GameConstraint);
		Assert.True(board.Score > 0);
	}

	// The level's goal shows first: a tap dismisses the intro flyer, the brief message closes by itself.
	static void startLevel()
	{
		RunUntil(() => PopupInSceneManager.inst != null && PopupInSceneManager.inst.GetPopupByType("IntroFlyerPopup") != null && !SceneManager.inst.IsFading());
		Player.Program.Drag(Vector2.zero, Vector2.zero, 0);
		RunUntil(() => GameSceneManager.IsRunning);
	}

	static Vector2 screen(GenericBoardTileData tile)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(tile.TileSceneObject.position);
		return new Vector2(point.x, point.y);
	}

	// whether the cube of a, moved onto b (b's onto a), makes a run of three through b
	static bool lines(List<List<GenericBoardTileData>> tiles, GenericBoardTileData a, GenericBoardTileData b)
	{
		CubeType type = a.GetCubeData(TileLayer.Mid).Type;
		int bx = (int)b.PositionInBoard.x, by = (int)b.PositionInBoard.y;
		Func<int, int, bool> same = (x, y) => y >= 0 && y < tiles.Count && x >= 0 && x < tiles[y].Count && tiles[y][x] != a
			&& tiles[y][x].GetCubeData(TileLayer.Mid).Type == type;
		int[][] sides = { new[] { 1, 0 }, new[] { 0, 1 } };
		foreach (int[] d in sides)
		{
			int run = 1;
			for (int i = 1; same(bx + d[0] * i, by + d[1] * i); i++) run++;
			for (int i = 1; same(bx - d[0] * i, by - d[1] * i); i++) run++;
			if (run >= 3)
				return true;
		}
		return false;
	}

	// a cube of the board's colours at rest on the tile (half a tile below its middle, as the board draws it)
	static bool rests(GenericBoardTileData tile)
	{
		GenericCube cube = tile.GetCubeData(TileLayer.Mid);
		return cube != null && cube.SceneObject != null && CubeManager.IsNormalCube(cube.Type)
			&& Mathf.Abs(cube.SceneObject.localPosition.x - tile.PositionInScene.x) < 0.01f
			&& Mathf.Abs(cube.SceneObject.localPosition.y - (tile.PositionInScene.y - GenericBoardTileData.TILE_HEIGHT / 2)) < 0.01f;
	}
}
