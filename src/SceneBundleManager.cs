using NorneRel.AssetBundle;
using UnityEngine;

/// <summary>
/// The asset bundles that hold the maps after the first world (the world2 bundle and what it
/// needs), read through the framework's bundle manager; those maps can open once they are here.
/// </summary>
public class SceneBundleManager
{
	public static readonly string[] SCENE_BUNDLES = new string[] { "world2" };

	private static SceneBundleManager instance;

	public static SceneBundleManager inst
	{
		get
		{
			if (instance == null)
			{
				instance = new SceneBundleManager();
			}
			return instance;
		}
	}

	private bool isInitialized;

	public void Init()
	{
		AssetBundleManager.GetInstance().InitUsingLocalAssetBundle(new string[0], (ILoadResult result) =>
		{
			isInitialized = result.IsSuccess;
			if (!result.IsSuccess)
			{
				Debug.LogWarning("SceneBundleManager: bundles not ready: " + result.ErrorMessage);
			}
		});
	}

	public bool CheckAssetsBundleLoaded()
	{
		return isInitialized && AssetBundleManager.GetInstance().CheckIfDownloaded(SCENE_BUNDLES);
	}
}
