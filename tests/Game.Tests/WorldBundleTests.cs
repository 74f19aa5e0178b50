using NorneRel.AssetBundle;
using UnityEngine;
using Xunit;

// The second world's scene bundle: downloaded from the server stand-in through SceneBundleManager,
// kept in the data folder's cache, and read from there on the next start.
public class WorldBundleTests : ServerTestBase
{
	public WorldBundleTests() : base(true)
	{
	}

	private void Init()
	{
		SceneBundleManager.inst.Init();
		RunUntil(() => AssetBundleManager.GetInstance().GetAssetBundleNames() != null);
	}

	private ILoadResult LoadSceneBundles()
	{
		ILoadResult loaded = null;
		SceneBundleManager.inst.LoadSceneBundles(null, (ILoadResult result) => { loaded = result; });
		RunUntil(() => loaded != null);
		return loaded;
	}

	[Fact]
	public void TheWorldBundleIsDownloadedOnceThenReadFromTheCache()
	{
		Init();
		Assert.False(SceneBundleManager.inst.CheckAssetsBundleLoaded());
		Assert.True(LoadSceneBundles().IsSuccess);
		Assert.True(SceneBundleManager.inst.CheckAssetsBundleLoaded());

		// the next start, with the server gone: the map's bundle comes from the cache
		server.Stop();
		Engine.Reset(dataPath, true);
		Init();
		Assert.True(SceneBundleManager.inst.CheckAssetsBundleLoaded());
		Assert.True(LoadSceneBundles().IsSuccess);
		Assert.NotNull(UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("LevelSelect2"));
	}

	[Fact]
	public void ABundleTheServerDoesNotHoldFailsAndIsNotCached()
	{
		Init();
		ILoadResult loaded = null;
		AssetBundleManager.GetInstance().LoadAssetBundles(new string[] { "world3" }, null, (ILoadResult result) => { loaded = result; });
		RunUntil(() => loaded != null);
		Assert.False(loaded.IsSuccess);
		Assert.False(AssetBundleManager.GetInstance().CheckIfDownloaded("world3"));
	}
}
