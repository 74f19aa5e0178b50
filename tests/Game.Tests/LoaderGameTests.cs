using System.Reflection;
using GameScenes;
using UnityEngine;
using Xunit;

// The loader scene's mini-game as the player's scene holds it: a cube left to fall leaves the bottom trigger
// (SceneObjectConlider) and is taken out of play, and the misses slow the spawns.
public class LoaderGameTests : ServerTestBase
{
	public LoaderGameTests() : base(false)
	{
	}

	[Fact]
	public void MissedCubesLeaveTheBottomTriggerOutOfPlayAndTheSecondMissSlowsTheSpawns()
	{
		Player.Scenes.Register();
		Engine.LoadFirstScene(Player.Scenes.First);
		RunUntil(() => GameSceneManager.inst != null && !SceneManager.inst.IsFading());
		SceneManager.inst.LoadScene("AssetBundleLoaderScene", false, true);
		RunUntil(() => LoaderGameManager.GetInstance() != null);
		LoaderGameManager game = LoaderGameManager.GetInstance();
		// two hits in a row, as two taps count them: spawns 0.1 s sooner
		game.CheckForIncreaseDifficulty();
		game.CheckForIncreaseDifficulty();
		Assert.Equal(1.9f, spawnTime(game), 3);

		Transform pool = GameObject.Find("Pools/CubePool").transform;
		for (int miss = 1; miss <= 2; miss++)
		{
			Transform cube = null;
			RunUntil(() => (cube = fallingCube(pool)) != null);
			RunUntil(() => !cube.gameObject.activeSelf);
			// despawned as it left the trigger, before it reached FinishPoint below the screen
			Assert.True(cube.position.y > GameObject.Find("Main Camera/FinishPoint").transform.position.y);
		}
		Assert.Equal(2f, spawnTime(game), 3);
	}

	static Transform fallingCube(Transform pool)
	{
		foreach (Transform cube in pool)
		{
			if (cube.gameObject.activeSelf && cube.name.StartsWith("LoaderCube") && cube.position.y > 100f)
				return cube;
		}
		return null;
	}

	static float spawnTime(LoaderGameManager game)
	{
		return (float)typeof(LoaderGameManager).GetField("currentSpawnTime", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
	}
}
