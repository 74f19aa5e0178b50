/*
 * Downloads Unity asset bundles from a remote URL, tracks them by reference count and serves
 * assets and scenes out of them, with coroutines run on the supplied MonoBehaviour. Init must
 * finish loading the manifest before anything else works, because every request maps bundle names
 * to their active variant and looks up hashes and dependencies through it. A bundle request either
 * reuses a loaded bundle, joins a download already in flight or starts a new download that also
 * pulls in its dependencies. Two dictionaries hold the shared state: in-flight downloads with
 * their callback chains, and finished bundles with their counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace NorneRel.AssetBundle
{
	public class RemoteAssetBundleManager : IAssetBundleManager
	{		
		/// <summary>
		/// Hosts every coroutine this manager starts, so it must stay enabled while loads run.
		/// </summary>
		private MonoBehaviour 			 			engine;
		private 	AssetBundleManifest      		assetBundleManifest;
		private 	string[]                        variants;
		private 	string							remoteUrl;
		private 	bool							useLocalManifest;
		
		/// <summary>
		/// Downloads still in flight, keyed by active variant name; an entry is removed just before
		/// its completion event fires.
		/// </summary>
		private 	Dictionary<string, ChainedProgress>			        loadAssetCallbacks 			= new Dictionary<string, ChainedProgress>();
		/// <summary>
		/// Finished bundles keyed by active variant name; each successful load or join adds one
		/// reference that UnloadAssetBundle later releases.
		/// </summary>
		private 	Dictionary<string, LoadedAssetBundle>			    loadedAssetBundles 			= new Dictionary<string, LoadedAssetBundle>();
		
		public RemoteAssetBundleManager(MonoBehaviour engine, string remoteUrl, bool useLocalManifest)
		{
			this.remoteUrl 			= remoteUrl;
			this.useLocalManifest 	= useLocalManifest;
			this.engine				= engine;
		}
		
		public void Init(string[] variants, AssetBundleManagerInitComplete completeCallback)
		{
			this.variants = variants;
			
			if (useLocalManifest)
			{
				// For a platform name P this reads StreamingAssets/AssetBundles/P/P, the manifest
				// bundle named after its own folder.
				string manifestPath = string.Format("{0}/{1}/{2}/{2}", Application.streamingAssetsPath, "AssetBundles", AssetBundleUtility.GetPlatformName());
				engine.StartCoroutine(LoadManifestCoroutine(new WWW(manifestPath), completeCallback));
			}else
			{
				// The remote manifest is fetched as remoteUrl/P; the manifest comes from here or
				// from StreamingAssets, but every bundle download uses remoteUrl.
				string manifestPath = string.Format("{0}/{1}", remoteUrl, AssetBundleUtility.GetPlatformName());
				engine.StartCoroutine(LoadManifestCoroutine(new WWW(manifestPath), completeCallback));
			}
		}
		
		public string[] GetAssetBundleNames()
		{
			if (assetBundleManifest == null)
			{
				return null;
			}
			
			return assetBundleManifest.GetAllAssetBundles();
		}
		
		public bool CheckIfDownloaded(string assetBundleName)
		{
			if (assetBundleManifest == null)
			{
				throw new System.Exception("This should be initialised first before checking for download.");
			}
			
			string variantName 	= AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
			string url			= string.Format("{0}/{1}", remoteUrl, variantName);
			
			// A bundle counts as downloaded only if the cache holds this URL with the exact hash
			// the manifest lists.
			return Caching.IsVersionCached(url, assetBundleManifest.GetAssetBundleHash(variantName));
		}
		
		public void LoadAssetBundle(string assetBundleName, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback)
		{
			if (assetBundleManifest == null)
			{
				completeCallback(new AssetBundleManagerLoadResult {IsSuccess = false, ErrorMessage = "AssetBundleManager is not initialised properly."});
				return;
			}
			
			string variantName 	= AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
			
			// A download for this bundle is already running, so this call joins it instead of
			// starting another: on success it adds its own reference, and it gets the shared
			// progress and completion events.
			if (loadAssetCallbacks.ContainsKey(variantName))
			{
				loadAssetCallbacks[variantName].loadAssetBundleCompleteEvent += delegate (ILoadResult result) { if (result.IsSuccess) { loadedAssetBundles[variantName].referenceCount++; } };
				loadAssetCallbacks[variantName].loadAssetBundleProgressEvent += progressCallback;
				loadAssetCallbacks[variantName].loadAssetBundleCompleteEvent += completeCallback;
			}else
			if (loadedAssetBundles.ContainsKey(variantName))
			{
				loadedAssetBundles[variantName].referenceCount++;
				if (progressCallback != null)	{ progressCallback(1.0f); }
				if (completeCallback != null)	{ completeCallback(new AssetBundleManagerLoadResult {IsSuccess = true, ErrorMessage = "Already loaded"}); }
			}else
			{
				// Neither loaded nor loading, so a fresh download begins with no parent chain.
				LoadAssetInternal(variantName, progressCallback, completeCallback, null);	
			}
		}
		
		public void LoadAsset<T>(string assetBundleName, string assetName, LoadAssetProgressDelegate progressCallback, LoadAssetCompleteDelegate<T> completeCallback) where T : Object
		{
			string variantName 	= AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
			
			LoadAssetBundle(variantName,
				delegate (float progress) {
					if (progressCallback != null)
					{
						progressCallback(progress);
					}
				},
				delegate (ILoadResult result) {
					if (result.IsSuccess)
					{
                        // Reached only after the bundle load succeeded, and loadedAssetBundles is
                        // filled before completion fires, so the lookup finds the entry.
                        T loadedAsset = loadedAssetBundles[variantName].assetBundle.LoadAsset<T>(assetName);
						// A missing asset or one of another type gives null, which is reported as
						// a failure, though the bundle keeps the reference this load took.
						bool isSuccess = loadedAsset != null;
                        
						if (completeCallback != null)
						{
							completeCallback(new AssetBundleManagerLoadResult {IsSuccess = isSuccess, ErrorMessage = isSuccess ? string.Empty : string.Format("Failed to load asset {0}", assetName) }, loadedAsset);
						}
					}else
					{
						if (completeCallback != null)
						{
							completeCallback(result, null);
						}
					}
				}
			);
		}
		
        public void LoadAllAssets<T>(string assetBundleName, LoadAllAssetsProgressDelegate progressCallback, LoadAllAssetsCompleteDelegate<T> completeCallback) where T : Object
        {
            string variantName 	= AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
			
			LoadAssetBundle(variantName,
				delegate (float progress ) {
					if (progressCallback != null)
					{
						progressCallback(progress);
					}
				},
				delegate (ILoadResult result) {
					if (result.IsSuccess)
					{
                        T[] loadedAssets = loadedAssetBundles[variantName].assetBundle.LoadAllAssets<T>();
						// An empty result, meaning no asset of type T, is reported as a failure.
						bool isSuccess = loadedAssets.Length > 0;
                        
						if (completeCallback != null)
						{
							completeCallback(new AssetBundleManagerLoadResult {IsSuccess = isSuccess, ErrorMessage = isSuccess ? string.Empty : string.Format("No assets found with type {0}", typeof(T).ToString()) }, loadedAssets);
						}
					}else
					{
						if (completeCallback != null)
						{
							completeCallback(result, null);
						}
					}
				}
			);
        }
		
		public void LoadLevel(string assetBundleName, string levelName, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback)
		{
			string variantName 	= AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
			
			LoadAssetBundle(variantName,
				delegate (float progress) {
					if (progressCallback != null)
					{
						// The bundle download fills the first half of the reported progress; for
						// example, 0.6 of the download is reported as 0.3.
						progressCallback(progress * 0.5f);
					}
				},
				delegate (ILoadResult result) {
					if (result.IsSuccess)
					{
						// The scene load starts only after the bundle is in memory, since the
						// scene can only be found by name once its bundle is loaded.
						engine.StartCoroutine(LoadLevelAsyncCoroutine(levelName, false, progressCallback, completeCallback));
					}else
					{
						if (completeCallback != null)
						{
							completeCallback(result);
						}
					}
				}
			);
		}
		
		public void LoadLevelAdditive(string assetBundleName, string levelName, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback)
		{
			string variantName 	= AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
			
			LoadAssetBundle(variantName,
				delegate (float progress) {
					if (progressCallback != null)
					{
						progressCallback(progress * 0.5f);
					}
				},
				delegate (ILoadResult result) {
					if (result.IsSuccess)
					{
						engine.StartCoroutine(LoadLevelAsyncCoroutine(levelName, true, progressCallback, completeCallback));
					}else
					{
						if (completeCallback != null)
						{
							completeCallback(result);
						}
					}
				}
			);
		}
		
		public void UnloadAssetBundle(string assetBundleName, bool unloadInstances)
		{
			string variantName 	= AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
			UnloadAssetInternal(variantName, unloadInstances); 
		}
		
		/// <summary>
		/// Dependencies are released recursively, so a shared bundle stays loaded until every
		/// bundle and caller referencing it has let go. For example, if A depends on B and B was
		/// also loaded on its own, B holds 2; unloading A drops A to 0 and B to 1, so only A is
		/// unloaded.
		/// </summary>
		private void UnloadAssetInternal(string assetBundleName, bool unloadInstances)
		{
			// Whether we can unload these dependencies immediately or not, it is not related with assetBundleName directly.
			// We only need to check if they are still relying on each other.
			if (loadedAssetBundles.ContainsKey(assetBundleName))
			{
				LoadedAssetBundle loadedBundle 	= loadedAssetBundles[assetBundleName];
				loadedBundle.referenceCount--;
					
				if (loadedBundle.referenceCount == 0)
				{
					loadedBundle.assetBundle.Unload(unloadInstances);
					
					for (int i = 0; i < loadedBundle.dependencies.Length; i++)
					{
						UnloadAssetInternal(loadedBundle.dependencies[i], unloadInstances);
					}
					
					loadedAssetBundles.Remove(assetBundleName);
				}
			}
		}
		
		private void LoadAssetInternal(string assetBundleName, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback, ChainedProgress chainedProgress)
		{
			// This branch and the next are reached only for dependencies, because LoadAssetBundle
			// already deals with loaded and in-flight names before calling here.
			string url	= string.Format("{0}/{1}", remoteUrl, assetBundleName);
			
			// If asset bundle is loaded before
			if (loadedAssetBundles.ContainsKey(assetBundleName))
			{
				// Bump the reference by 1.
				loadedAssetBundles[assetBundleName].referenceCount++;
				
				if (progressCallback != null)	{ progressCallback(1.0f); }
				if (completeCallback != null)	{ completeCallback(new AssetBundleManagerLoadResult {IsSuccess = true, ErrorMessage = string.Empty}); }
				return;
			}
			
			// If asset bundle is being loaded, then add the current callback as a child into the chain.
			if (loadAssetCallbacks.ContainsKey(assetBundleName) && chainedProgress != null)
			{
				// A dependency that is already downloading is linked into the parent's chain, and
				// it gains a reference only if its own download succeeds.
				chainedProgress.AddChild(loadAssetCallbacks[assetBundleName]);
				loadAssetCallbacks[assetBundleName].loadAssetBundleCompleteEvent += delegate (ILoadResult result) { if (result.IsSuccess) { loadedAssetBundles[assetBundleName].referenceCount++; } };
				return;
			}
			
			// The manifest returns base names, so they are mapped to active variants; the mapped
			// list is stored with the bundle so unloading releases the same keys.
			string[] dependencies 	= assetBundleManifest.GetAllDependencies(assetBundleName);
			
			// Replace the current asset bundle names with the ones with correct variant name.
			for (int i = 0; i < dependencies.Length; i++)
			{
				dependencies[i] = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, dependencies[i]);
			}

			// Since the asset bundle is not loaded and neither is it loading, a new progressable object should be created.
			ChainedProgress newProgressable 	= new ChainedProgress();
			
			if (completeCallback != null)	{ newProgressable.loadAssetBundleCompleteEvent	+= completeCallback; }
			if (progressCallback != null)	{ newProgressable.loadAssetBundleProgressEvent	+= progressCallback; }
			
			// The entry must be registered before the coroutine starts, because the coroutine
			// reads it by name, and before dependencies are walked, so a dependency shared by
			// several bundles is seen as in flight and not downloaded twice.
			loadAssetCallbacks.Add(assetBundleName, newProgressable);
			
			if (chainedProgress != null)
			{
				chainedProgress.AddChild(newProgressable);
			}
			
			// Start coroutine to download asset bundle.
			engine.StartCoroutine(LoadAssetBundleCoroutine(WWW.LoadFromCacheOrDownload(url, assetBundleManifest.GetAssetBundleHash(assetBundleName), 0), assetBundleName, dependencies));
			
			// Process dependencies. If this asset bundle is outdated, then all its dependencies are also going to be downloaded.
			for (int i = 0; i < dependencies.Length; i++)
			{
				// Dependencies get no callbacks of their own; they report only through the new
				// chain entry passed as their parent.
				LoadAssetInternal(dependencies[i], null, null, newProgressable);
			}
		}
		
		IEnumerator LoadLevelAsyncCoroutine(string levelName, bool isAdditive, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback)
		{
			AsyncOperation asyncOp = null;
			
			if (isAdditive)
    		{
    			asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
			}else
			{
				asyncOp = SceneManager.LoadSceneAsync(levelName);
			}
			
			while (!asyncOp.isDone)
			{
				// Scene progress fills the second half of the range; async progress 0.8 is
				// reported as 0.5 + 0.4 = 0.9.
				yield return new WaitForSeconds(0.01f);
				
				if (progressCallback != null)
				{
					progressCallback(0.5f + (asyncOp.progress * 0.5f));
				}
			}
			
			if (completeCallback != null)
			{
				completeCallback(new AssetBundleManagerLoadResult {IsSuccess = true, ErrorMessage = string.Empty});
			}	
		}
		
		IEnumerator LoadManifestCoroutine(WWW asyncWWW, AssetBundleManagerInitComplete completeCallback)
		{
			yield return asyncWWW;
			
			// A manifest is kept only if the request finished without error; otherwise it stays
			// null, and that null both signals failure here and blocks later bundle loads.
			assetBundleManifest = (string.IsNullOrEmpty(asyncWWW.error) && asyncWWW.isDone) ? asyncWWW.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest") : null;
			if (completeCallback != null)
			{
				completeCallback(new AssetBundleManagerLoadResult {IsSuccess = (assetBundleManifest != null), ErrorMessage = asyncWWW.error});
			}
		}
		
		
		IEnumerator RedirectLoadAssetBundleCoroutine(WWW asyncWWW, string assetBundleName, string[] dependencies)
		{
			float oldProgress 	= 0.0f;
			float timeOut 		= 30.0f;
			
			// Wait until the download finished or time out is reached.
			while (!asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error) && timeOut > 0.0f)
			{
				yield return new WaitForSeconds(0.25f);
				
				if (oldProgress >= asyncWWW.progress)
				{
					timeOut -= 0.25f;
				}else
				{
					timeOut = 30.0f;
				}
				
				oldProgress = asyncWWW.progress;
			}
			
			if (asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error) && asyncWWW.responseHeaders.ContainsKey("LOCATION"))
			{
				yield return engine.StartCoroutine(LoadAssetBundleCoroutine(WWW.LoadFromCacheOrDownload(asyncWWW.responseHeaders["LOCATION"], assetBundleManifest.GetAssetBundleHash(assetBundleName), 0), assetBundleName, dependencies));
			}else
			{
				// Remove the progressable from the loadAssetCallback list.
				ChainedProgress chainedProgress = loadAssetCallbacks[assetBundleName];
				loadAssetCallbacks.Remove(assetBundleName);
			
				// Download finished but failed, including time out.
				chainedProgress.TriggerLoadAssetBundleCompleteEvent(new AssetBundleManagerLoadResult {IsSuccess = false, ErrorMessage = string.IsNullOrEmpty(asyncWWW.error) ? "Time out" : asyncWWW.error});
				
				// Download is not finished because of the timeout. The only reason should be the Internet is disconnected.
				// So we stop the downloading so it does not mess the queue of downloading later.
				if (!asyncWWW.isDone)
				{
					asyncWWW.Dispose();
				}
			}
		}
		
		IEnumerator LoadAssetBundleCoroutine(WWW asyncWWW, string assetBundleName, string[] dependencies)
		{
			float oldProgress 	= 0.0f;
			float timeOut 		= 30.0f;
			
			// Wait until the download finished or time out is reached.
			while (!asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error) && timeOut > 0.0f)
			{
				yield return new WaitForSeconds(0.01f);
				
				if (oldProgress >= asyncWWW.progress)
				{
					timeOut -= 0.01f;
				}else
				{
					// Progress is sent only when it has grown, so listeners never see a repeated
					// or falling value.
					loadAssetCallbacks[assetBundleName].TriggerLoadAssetBundleProgressEvent(asyncWWW.progress);
					
					timeOut = 30.0f;
				}
				
				oldProgress = asyncWWW.progress;
			}
			
			// Remove the progressable from the loadAssetCallback list.
			ChainedProgress chainedProgress = loadAssetCallbacks[assetBundleName];
			// Removing the entry before the events fire means a callback that asks for this bundle
			// again sees it as loaded or starts a new download, never joins a finished one.
			loadAssetCallbacks.Remove(assetBundleName);
			
			if (asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error) && asyncWWW.assetBundle != null)
			{
				// The bundle is stored before completion fires, so the reference-counting handlers
				// and the asset loaders subscribed to the event can find it; its count starts at 1
				// for the request that began the download.
				loadedAssetBundles.Add(assetBundleName, new LoadedAssetBundle(asyncWWW.assetBundle, dependencies));
						
				// Download finished successfully.
				chainedProgress.TriggerLoadAssetBundleProgressEvent(1.0f);
				// Progress is forced to 1.0 because the loop may end while the last reported value
				// is still below full.
				chainedProgress.TriggerLoadAssetBundleCompleteEvent(new AssetBundleManagerLoadResult {IsSuccess = true, ErrorMessage = string.Empty});
			}else
			{
				// Download finished but failed, including time out.
				chainedProgress.TriggerLoadAssetBundleCompleteEvent(new AssetBundleManagerLoadResult {IsSuccess = false, ErrorMessage = string.IsNullOrEmpty(asyncWWW.error) ? "Time out" : asyncWWW.error});
				
				// Download is not finished because of the timeout. The only reason should be the Internet is disconnected.
				// So we stop the downloading so it does not mess the queue of downloading later.
				if (!asyncWWW.isDone)
				{
					// Only a timed-out request is still running at this point; disposing it stops
					// the transfer.
					asyncWWW.Dispose();
				}
			}
		}

		private class AssetBundleManagerLoadResult : ILoadResult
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
		
		private class LoadedAssetBundle
		{
			public UnityEngine.AssetBundle				assetBundle;
			public int									referenceCount;
			public string[]								dependencies;
			
			public LoadedAssetBundle(UnityEngine.AssetBundle assetBundle, string[] dependencies)
			{
				this.dependencies 	= dependencies;
				this.assetBundle 	= assetBundle;
				// The first reference belongs to the request that started the download; joiners
				// add theirs after completion.
				referenceCount 		= 1;
			}
		}
	}
}
