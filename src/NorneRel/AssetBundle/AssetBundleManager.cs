namespace NorneRel.AssetBundle
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Every Load, Check and Unload call is ignored until one of the Init methods has set
	/// assetBundleManager. An ignored call raises no callback at all.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		/// <summary>
		/// The asset bundle manager abstraction. This dictates the behavior of the Load functions.
		/// </summary>
		private IAssetBundleManager assetBundleManager; 
		
		/// <summary>
		/// Singleton instance.
		/// </summary>
		private static AssetBundleManager inst = null;
		
		/// <summary>
		/// The result for IAssetBundleManager initialization
		/// </summary>
		private class AssetBundleManagerResult : ILoadResult
		{
		    public bool IsSuccess
		    {
				get;
				set;
			}
		
		    public string ErrorMessage
		    {
				get;
				set;
			}
		}
	
		/// <summary>
		/// Loads several bundles at once. Reports their average progress, and raises
		/// completeCallback once, after every bundle has reported completion.
		/// </summary>
		private class ProgressCollator
		{
		    public LoadAssetBundleProgressDelegate progressCallback;
		    public LoadAssetBundleCompleteDelegate completeCallback;
			
			private Dictionary<string, ProgressObserver> progressObserverList;
			private int completeProgressCount;
			
			public ProgressCollator(IAssetBundleManager assetBundleManager, string[] assetBundleNames, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback)
			{
				completeProgressCount = 0;
				this.progressCallback = progressCallback;
				this.completeCallback = completeCallback;
			
				// Dictionary.Add throws on a repeated name, so duplicates in assetBundleNames fail
				// here, before any load starts.
				progressObserverList = new Dictionary<string, ProgressObserver>();
				for (int i = 0; i < assetBundleNames.Length; ++i)
				{
					ProgressObserver temp = new ProgressObserver(this, assetBundleNames[i]);
					progressObserverList.Add(assetBundleNames[i], temp);
				}
				
				// Every observer is registered before the first load starts. A load that reports
				// at once then averages and counts against the full set, so completion cannot fire
				// early.
				for (int i = 0; i < assetBundleNames.Length; ++i)
				{
					assetBundleManager.LoadAssetBundle(assetBundleNames[i], progressObserverList[assetBundleNames[i]].LoadProgress, progressObserverList[assetBundleNames[i]].LoadComplete);
				}
			}
			
			public void LoadProgress(string assetBundleName, float progress)
			{
				float totalProgress = 0;
				foreach (KeyValuePair<string, ProgressObserver> pair in progressObserverList)
				{
					totalProgress += pair.Value.progress;
				}
				// Count is never zero, because LoadAssetBundles rejects empty arrays. Example:
				// three bundles at 1, 0.5 and 0 give 0.5.
				totalProgress /= progressObserverList.Count;
				
				if (progressCallback != null)
				{
					progressCallback(totalProgress);
				}
			}
			
			public void LoadComplete(string assetBundleName, ILoadResult result)
			{
				// This counts completion calls, not distinct bundles. The callback fires only on
				// the call that makes the count equal the number of bundles.
				completeProgressCount++;
				if (completeProgressCount == progressObserverList.Count)
				{
					AssetBundleManagerResult totalResult = new AssetBundleManagerResult();
					// Starts as success and is ANDed with each result, so one failed bundle fails
					// the whole set. Messages are comma-joined in dictionary order, e.g. "a
					// failed,b failed".
					totalResult.IsSuccess = true;
					totalResult.ErrorMessage = string.Empty;
					
					foreach (KeyValuePair<string, ProgressObserver> pair in progressObserverList)
					{
						totalResult.IsSuccess = totalResult.IsSuccess && pair.Value.result.IsSuccess;
						if (!string.IsNullOrEmpty(pair.Value.result.ErrorMessage))
						{
							if (string.IsNullOrEmpty(totalResult.ErrorMessage))
							{
								totalResult.ErrorMessage = pair.Value.result.ErrorMessage;
							}
							else
							{
								totalResult.ErrorMessage = string.Format("{0},{1}", totalResult.ErrorMessage, pair.Value.result.ErrorMessage);
							}
						}
					}
					
					if (completeCallback != null)
					{
						completeCallback(totalResult);
					}
				}
			}
		
			private class ProgressObserver
			{
				private string assetBundleName;
				private ProgressCollator progressCollator;
		
				public float progress;
				public ILoadResult result;
		
				public ProgressObserver(ProgressCollator progressCollator, string assetBundleName)
				{
					progress = 0;
					// Stays a failure with no message until this bundle reports completion.
					result = new AssetBundleManagerResult() { IsSuccess = false, ErrorMessage = string.Empty };
					this.progressCollator = progressCollator;
					this.assetBundleName = assetBundleName;
				}
			
				public void LoadProgress(float progress)
				{
					this.progress = progress;
					progressCollator.LoadProgress(assetBundleName, progress);
				}
				
				public void LoadComplete(ILoadResult result)
				{
					this.result = result;
					progressCollator.LoadComplete(assetBundleName, result);
				}
			}
		}
		
		/// <summary>
		/// A DontDestroy Unity singleton.
		/// </summary>
		public static AssetBundleManager GetInstance()
		{
			if (inst == null) 
			{
				var go = new GameObject("AssetBundleManager");
				DontDestroyOnLoad(go);
				inst = go.AddComponent<AssetBundleManager>();
			}
			return inst;
		}
		
		/// <summary>
		/// Initializes the AssetBundleManager using local AssetBundle.
		/// </summary>
		/// <param name="activeVariants">Available variants</param>
		/// <param name="completeCallback">Callback when initialization complete</param>
		public void InitUsingLocalAssetBundle(string[] activeVariants, AssetBundleManagerInitComplete completeCallback)
		{
			// Re-initialising reports success, and ErrorMessage is then non-empty, so callers
			// should test IsSuccess rather than the message. With a null callback this check is
			// skipped, and the existing manager is replaced.
			if (assetBundleManager != null && completeCallback != null)
			{
				AssetBundleManagerResult loadResult = new AssetBundleManagerResult();
				loadResult.IsSuccess = true;
				loadResult.ErrorMessage = "Already loaded";
				completeCallback(loadResult);
			}
			else
			{
				assetBundleManager = new LocalAssetBundleManager(this);
				assetBundleManager.Init(activeVariants, (ILoadResult result) => 
				{
					if (completeCallback != null)
					{
						completeCallback(result);
					}
				});
			}
		}
		
		/// <summary>
		/// Initializes the AssetBundleManager using remote AssetBundle.
		/// </summary>
		/// <param name="activeVariants">Available variants</param>
		/// <param name="completeCallback">Callback when initialization complete</param>
		public void InitUsingRemoteAssetBundle(string[] activeVariants, string remoteUrl, bool useLocalManifest, AssetBundleManagerInitComplete completeCallback)
		{
			if (assetBundleManager != null && completeCallback != null)
			{
				AssetBundleManagerResult loadResult = new AssetBundleManagerResult();
				loadResult.IsSuccess = true;
				loadResult.ErrorMessage = "Already loaded";
				completeCallback(loadResult);
			}
			else
			{
				string fullRemoteUrl = string.Empty;
				string buildNumber = AssetBundleUtility.GetBuildNumber();
				string developerAddress = AssetBundleUtility.GetDeveloperAddress();
				if (buildNumber != null)
				{
					// A developer address, when present, takes precedence over remoteUrl. Example:
					// base "B" on Android with build "120" gives "B/google/120", or
					// "B/google/120d" in a debug build. Without a build number it gives
					// "B/google".
					fullRemoteUrl = string.Format("{0}/{1}/{2}", developerAddress == null ? remoteUrl : developerAddress, AssetBundleUtility.GetPlatformName(), buildNumber);
				}
				else
				{
					fullRemoteUrl = string.Format("{0}/{1}", developerAddress == null ? remoteUrl : developerAddress, AssetBundleUtility.GetPlatformName());
				}
				
				// The new manager is stored before Init completes, so calls made during
				// initialisation reach it already.
				assetBundleManager = new RemoteAssetBundleManager(this, fullRemoteUrl, useLocalManifest);
				assetBundleManager.Init(activeVariants, (ILoadResult result) => 
				{
					if (completeCallback != null)
					{
						completeCallback(result);
					}
				});
			}
		}
		
		/// <summary>
		/// Initializes the AssetBundleManager using hybrid AssetBundle.
		/// </summary>
		/// <param name="activeVariants">Available variants</param>
		/// <param name="completeCallback">Callback when initialization complete</param>
		public void InitUsingHybridAssetBundle(string[] activeVariants, string remoteUrl, bool useLocalManifest, AssetBundleManagerInitComplete completeCallback)
		{
			if (assetBundleManager != null && completeCallback != null)
			{
				AssetBundleManagerResult loadResult = new AssetBundleManagerResult();
				loadResult.IsSuccess = true;
				loadResult.ErrorMessage = "Already loaded";
				completeCallback(loadResult);
			}
			else
			{
				// The URL is composed the same way as for the remote manager.
				string fullRemoteUrl = string.Empty;
				string buildNumber = AssetBundleUtility.GetBuildNumber();
				string developerAddress = AssetBundleUtility.GetDeveloperAddress();
				if (buildNumber != null)
				{
					fullRemoteUrl = string.Format("{0}/{1}/{2}", developerAddress == null ? remoteUrl : developerAddress, AssetBundleUtility.GetPlatformName(), buildNumber);
				}
				else
				{
					fullRemoteUrl = string.Format("{0}/{1}", developerAddress == null ? remoteUrl : developerAddress, AssetBundleUtility.GetPlatformName());
				}
				
				assetBundleManager = new HybridAssetBundleManager(this, fullRemoteUrl, useLocalManifest);
				assetBundleManager.Init(activeVariants, (ILoadResult result) => 
				{
					if (completeCallback != null)
					{
						completeCallback(result);
					}
				});
			}
		}
		
		/// <summary>
		/// Get all available AssetBundle names.
		/// </summary>
		public string[] GetAssetBundleNames()
		{
			if (assetBundleManager != null)
			{
				return assetBundleManager.GetAssetBundleNames();
			}
			else
			{
				// Null means no Init method has been called yet.
				return null;
			}
		}
		
		/// <summary>
		/// Download multiple AssetBundle.
		/// </summary>
		/// <param name="assetBundleNames">AssetBundle names to download</param>
		/// <param name="progressCallback">Callback for download progress</param>
		/// <param name="completeCallback">Callback for download complete</param>
		public void LoadAssetBundles(string[] assetBundleNames, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback)
		{
			// A null or empty list, or a missing manager, does nothing, and neither callback
			// fires. The collator is not stored: the observer delegates passed to the loader keep
			// it alive.
			if (assetBundleManager != null && assetBundleNames != null && assetBundleNames.Length > 0)
			{
				new ProgressCollator(assetBundleManager, assetBundleNames, progressCallback, completeCallback);
			}
		}
		
		public bool CheckIfDownloaded(string assetBundleName)
		{
			return assetBundleManager != null && assetBundleManager.CheckIfDownloaded(assetBundleName);
		}
		
		public bool CheckIfDownloaded(string[] assetBundleNames)
		{
			if (assetBundleManager != null)
			{
				// A null array throws here. An empty array returns true.
				for (int i = 0; i < assetBundleNames.Length; ++i)
				{
					if (!assetBundleManager.CheckIfDownloaded(assetBundleNames[i]))
					{
						return false;
					}
				}
				
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Download AssetBundle.
		/// Download from remote if it is not exists in local directory.
		/// </summary>
		/// <param name="assetBundleName">AssetBundle name to download</param>
		/// <param name="progressCallback">Callback for download progress</param>
		/// <param name="completeCallback">Callback for download complete</param>
		public void LoadAssetBundle(string assetBundleName, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback)
		{
			if (assetBundleManager != null)
			{
				assetBundleManager.LoadAssetBundle(assetBundleName, progressCallback, completeCallback);
			}
		}
		
		/// <summary>
		/// Loads an asset from an already downloaded AssetBundle.
		/// </summary>
		/// <param name="assetBundleName">AssetBundle name where the asset belongs</param>
		/// <param name="assetName">Asset name</param>
		/// <param name="progressCallback">Callback for asset load progress</param>
		/// <param name="completeCallback">Callback for asset load complete</param>
		public void LoadAsset<T>(string assetBundleName, string assetName, LoadAssetProgressDelegate progressCallback, LoadAssetCompleteDelegate<T> completeCallback) where T : UnityEngine.Object
		{
			if (assetBundleManager != null)
			{
				assetBundleManager.LoadAsset<T>(assetBundleName, assetName, progressCallback, completeCallback);
			}
		}
		
		/// <summary>
		/// Loads all asset from an already downloaded AssetBundle.
		/// </summary>
		/// <param name="assetBundleName">AssetBundle name where the asset belongs</param>
		/// <param name="progressCallback">Callback for assets load progress</param>
		/// <param name="completeCallback">Callback for assets load complete</param>
		public void LoadAllAsset<T>(string assetBundleName, LoadAllAssetsProgressDelegate progressCallback, LoadAllAssetsCompleteDelegate<T> completeCallback) where T : UnityEngine.Object
		{
			if (assetBundleManager != null)
			{
				assetBundleManager.LoadAllAssets<T>(assetBundleName, progressCallback, completeCallback);
			}
		}
		
		/// <summary>
		/// Loads a level from an already downloaded AssetBundle.
		/// </summary>
		/// <param name="assetBundleName">AssetBundle name where the level belongs</param>
		/// <param name="levelName">Level name</param>
		/// <param name="progressCallback">Callback for level load progress</param>
		/// <param name="completeCallback">Callback for level load complete</param>
		public void LoadLevel(string assetBundleName, string levelName, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback)
		{
			if (assetBundleManager != null)
			{
				assetBundleManager.LoadLevel(assetBundleName, levelName, progressCallback, completeCallback);
			}
		}
		
		/// <summary>
		/// Loads a level from an already downloaded AssetBundle in additive mode.
		/// </summary>
		/// <param name="assetBundleName">AssetBundle name where the level belongs</param>
		/// <param name="levelName">Level name</param>
		/// <param name="progressCallback">Callback for level load progress</param>
		/// <param name="completeCallback">Callback for level load complete</param>
		public void LoadLevelAdditive(string assetBundleName, string levelName, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback)
		{
			if (assetBundleManager != null)
			{
				assetBundleManager.LoadLevelAdditive(assetBundleName, levelName, progressCallback, completeCallback);
			}
		}
		
		/// <summary>
		/// Unload a loaded AssetBundle.
		/// </summary>
		/// <param name="assetBundleName">AssetBundle name to unload</param>
		/// <param name="unloadInstances">Whether or not to unload asset instances</param>
		public void UnloadAssetBundle(string assetBundleName, bool unloadInstances)
		{
			if (assetBundleManager != null)
			{
				assetBundleManager.UnloadAssetBundle(assetBundleName, unloadInstances);
			}
		}
	}
}
