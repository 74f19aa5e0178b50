using System.Collections.Generic;
using System.Linq;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;
using Xunit;

// The start job: the player's first scene runs Main, and a new player lands in level 1's game.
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
		RunUntil(() => GameSceneManager.IsRunning);

		TALRORALevelData level = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
		Assert.Equal(1, level.id);
		Assert.Equal("1-1", level.boardName);
		Assert.Equal("GameScreen", SceneManager.inst.currentSceneName);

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
}
