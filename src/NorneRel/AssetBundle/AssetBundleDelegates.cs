/*
 * Callbacks for IAssetBundleManager's operations: a progress delegate taking a float, and a
 * completion delegate taking an ILoadResult plus the loaded asset or assets where there are any.
 */
namespace NorneRel.AssetBundle
{
	/// <summary>
	/// Init's completion; Init takes no progress callback.
	/// </summary>
	public delegate void AssetBundleManagerInitComplete(ILoadResult result);

	public delegate void LoadAssetBundleProgressDelegate(float progress);
	public delegate void LoadAssetBundleCompleteDelegate(ILoadResult result);

	public delegate void LoadAssetProgressDelegate(float progress);
	public delegate void LoadAssetCompleteDelegate<T>(ILoadResult result, T asset);

	public delegate void LoadAllAssetsProgressDelegate(float progress);
	public delegate void LoadAllAssetsCompleteDelegate<T>(ILoadResult result, T[] assets);

	public delegate void LoadLevelProgressDelegate(float progress);
	public delegate void LoadLevelCompleteDelegate(ILoadResult result);
}
