using NorneRel;
using NorneRel.AssetBundle;
using UnityEngine;

/// <summary>
/// The asset bundles that hold the maps after the first world (the world2 bundle and what it
/// needs), downloaded from the game's server through the framework's remote bundle manager and
/// kept in its cache; those maps can open once they are here.
/// </summary>
public class SceneBundleManager
{
	public static readonly string[] SCENE_BUNDLES = new string[] { "world2" };

	private const string MAP_SCENE = "LevelSelect";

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

	/// <summary>
	/// The manifest ships with the game; the bundles come from the server the other calls use.
	/// </summary>
	public void Init()
	{
		string remoteUrl = ServicesConfig.inst.GetURL(ServicesConfigData.Server.AssetBundles);
		AssetBundleManager.GetInstance().InitUsingRemoteAssetBundle(new string[0], remoteUrl, true, (ILoadResult result) =>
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

	/// <summary>
	/// Loads the scene bundles, downloading those the cache does not hold; progress runs from 0
	/// to 1.
	/// </summary>
	public void LoadSceneBundles(LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback)
	{
		int shownPercent = -1;
		AssetBundleManager.GetInstance().LoadAssetBundles(SCENE_BUNDLES, (float progress) =>
		{
			if (Mathf.FloorToInt(progress * 100f) != shownPercent)
			{
				shownPercent = Mathf.FloorToInt(progress * 100f);
				Debug.Log("SceneBundleManager: " + shownPercent + "%");
			}
			if (progressCallback != null)
			{
				progressCallback(progress);
			}
		}, (ILoadResult result) =>
		{
			Debug.Log("SceneBundleManager: " + string.Join(", ", SCENE_BUNDLES) + (result.IsSuccess ? " loaded" : " failed: " + result.ErrorMessage));
			completeCallback(result);
		});
	}

	/// <summary>
	/// A map after the first world's ("LevelSelect2" ...) is held in the scene bundles.
	/// </summary>
	public static bool IsBundleScene(string sceneName)
	{
		int world;
		return sceneName.StartsWith(MAP_SCENE) && int.TryParse(sceneName.Substring(MAP_SCENE.Length), out world) && world > 1;
	}
}
