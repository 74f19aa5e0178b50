/*
 * Init and every load report their outcome through a completion callback given an ILoadResult
 * rather than through a return value, so callers continue their work inside that callback.
 */
namespace NorneRel.AssetBundle
{
	/// <summary>
	/// Where bundles come from (streaming assets, a server, or both); AssetBundleManager hands
	/// every call to one of these.
	/// </summary>
	public interface IAssetBundleManager
	{
		/// <summary>
		/// Takes the bundle variants to use and reports through completeCallback when done.
		/// </summary>
		void Init(string[] variants, AssetBundleManagerInitComplete completeCallback);

		string[] GetAssetBundleNames();

		bool CheckIfDownloaded(string assetBundleName);

		void LoadAssetBundle(string assetBundleName, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback);

		/// <summary>
		/// T is bound to UnityEngine.Object, so only Unity assets can be requested; the asset comes
		/// back through completeCallback along with the ILoadResult.
		/// </summary>
		void LoadAsset<T>(string assetBundleName, string assetName, LoadAssetProgressDelegate progressCallback, LoadAssetCompleteDelegate<T> completeCallback) where T : UnityEngine.Object;

		void LoadAllAssets<T>(string assetBundleName, LoadAllAssetsProgressDelegate progressCallback, LoadAllAssetsCompleteDelegate<T> completeCallback) where T : UnityEngine.Object;

		void LoadLevel(string assetBundleName, string levelName, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback);

		/// <summary>
		/// As LoadLevel, but the level is added to the scenes already open instead of replacing
		/// them.
		/// </summary>
		void LoadLevelAdditive(string assetBundleName, string levelName, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback);

		void UnloadAssetBundle(string assetBundleName, bool unloadInstances);
	}
}
