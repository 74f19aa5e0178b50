using NorneRel.AssetBundle;
using UnityEngine;

/// <summary>
/// On a map scene: lets go of the map bundles' assets when the map is left.
/// </summary>
public class SceneBundleLoader : MonoBehaviour
{
	public void UnloadAllAssets()
	{
		foreach (string bundleName in SceneBundleManager.SCENE_BUNDLES)
		{
			AssetBundleManager.GetInstance().UnloadAssetBundle(bundleName, true);
		}
	}
}
