/*
 * Loads Unity asset bundles and their dependencies. A bundle already on the device, as
 * AssetBundleUtility reports, is read from there; any other is fetched from a remote base URL
 * through Unity's cache, keyed by the manifest hash. Init must finish first: it reads the platform
 * AssetBundleManifest from streaming assets or from the remote URL. Every later request resolves
 * its bundle name to the active variant. Two dictionaries hold the shared state: in-flight loads,
 * each with a ChainedProgress gathering callbacks, and finished bundles with reference counts.
 * Load coroutines move a name from the first to the second, and unloading releases a bundle and
 * its dependencies once its count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace NorneRel.AssetBundle {
    public class HybridAssetBundleManager : IAssetBundleManager {

        /// <summary>
        /// The manager is not itself a component, so every manifest, bundle and scene load runs as
        /// a coroutine on this MonoBehaviour.
        /// </summary>
        private MonoBehaviour                                                  engine;
        /// <summary>
        /// Assigned only by LoadManifestCoroutine and null until Init succeeds.
        /// GetAssetBundleNames, CheckIfDownloaded and LoadAssetBundle treat null as "not
        /// initialised".
        /// </summary>
        private AssetBundleManifest	                                           assetBundleManifest     = null;
        /// <summary>
        /// Passed to GetActiveVariantName on every lookup, so keys in both dictionaries and stored
        /// dependency names are variant-resolved names.
        /// </summary>
        private string[]                                                       variants                = null;
        /// <summary>
        /// Base for the remote manifest URL, "{remoteUrl}/{platform}", and for each bundle URL,
        /// "{remoteUrl}/{bundle}".
        /// </summary>
        private string                                                         remoteUrl               = null;
        /// <summary>
        /// Only chooses where Init reads the manifest; bundle loads still make the local-or-remote
        /// choice in LoadAssetInternal.
        /// </summary>
        private bool                                                           useLocalManifest        = false;

        /// <summary>
        /// Bundles whose load has started but not finished, keyed by variant name. Each
        /// ChainedProgress collects the progress and completion handlers of every caller waiting on
        /// that bundle. The load coroutines remove the entry when they finish.
        /// </summary>
        private Dictionary<string, ChainedProgress>                            loadAssetCallbacks      = new Dictionary<string, ChainedProgress>();
        /// <summary>
        /// Bundles in memory, each with the number of outstanding loads that still hold it. An
        /// entry is added only on a successful load and removed when its count drops to zero.
        /// </summary>
        private Dictionary<string, LoadedAssetBundle> loadedAssetBundles      = new Dictionary<string, LoadedAssetBundle>();


        public HybridAssetBundleManager(MonoBehaviour engine, string remoteUrl, bool useLocalManifest) {
            this.remoteUrl = remoteUrl;
            this.useLocalManifest = useLocalManifest;
            this.engine = engine;
        }

        /// <summary>
        /// Finishes asynchronously: completeCallback fires after the manifest coroutine ends. Any
        /// load requested before then fails with the "not initialised" result.
        /// </summary>
        public void Init(string[] variants, AssetBundleManagerInitComplete completeCallback) {
            this.variants = variants;

            if (useLocalManifest) {
                // Reads "<streamingAssets>/AssetBundles/<platform>/<platform>": the manifest
                // bundle carries the platform folder's name.
                string manifestUrl = string.Format("{0}/{1}/{2}/{2}", Application.streamingAssetsPath, "AssetBundles", AssetBundleUtility.GetPlatformName());
                engine.StartCoroutine(LoadManifestCoroutine(new WWW(manifestUrl), completeCallback));
                return;
            }

            string url = string.Format("{0}/{1}", remoteUrl, AssetBundleUtility.GetPlatformName());
            engine.StartCoroutine(LoadManifestCoroutine(new WWW(url), completeCallback));
        }

        /// <summary>
        /// Returns null instead of an empty array while the manifest is not loaded.
        /// </summary>
        public string[] GetAssetBundleNames() {
            if (assetBundleManifest == null) {
                return null;
            }
            return assetBundleManifest.GetAllAssetBundles();
        }

        public bool CheckIfDownloaded(string assetBundleName) {
            if (assetBundleManifest == null) {
                throw new System.Exception("This should be initialised first before checking for download.");
            }

            string assetBundleVariantName = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
            
            // We won't need to check local assets because we'll treat it as downloaded
            
            string url = string.Format("{0}/{1}", remoteUrl, assetBundleVariantName);

            // The hash and the URL both use the variant-resolved name.
            return Caching.IsVersionCached(url, assetBundleManifest.GetAssetBundleHash(assetBundleVariantName));
        }

        /// <summary>
        /// Checks run in order: join an in-flight load, then reuse a loaded bundle, and only then
        /// start a new load. So one bundle name never has two downloads running at once.
        /// </summary>
        public void LoadAssetBundle(string assetBundleName, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback) {
            // We can't do any operation if we're not even initialised
            if (assetBundleManifest == null) {
                completeCallback(new AssetBundleManagerLoadResult() {
                    IsSuccess = false,
                    ErrorMessage = "AssetBundleManager is not initialised properly."
                });
                return;
            }
            
            // Get the asset bundle name, taking into account of which variant as well
            string assetBundleVariantName = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
            
            // Joining a pending load adds one reference once that load succeeds.
            if (loadAssetCallbacks.ContainsKey(assetBundleVariantName)) {
                AddReferenceOnLoad(assetBundleVariantName);
                // Null callbacks can be passed here; adding null to an event leaves it unchanged.
                loadAssetCallbacks[assetBundleVariantName].loadAssetBundleProgressEvent += progressCallback;
                loadAssetCallbacks[assetBundleVariantName].loadAssetBundleCompleteEvent += completeCallback;
                return;
            }
            
            // An already loaded bundle gains a reference and is reported as successful.
            if(loadedAssetBundles.ContainsKey(assetBundleVariantName)) {
                 // For example, loading the same bundle twice leaves its count at 2, so two
                 // UnloadAssetBundle calls are needed before it is released.
                 loadedAssetBundles[assetBundleVariantName].referenceCount++;
                 if (completeCallback != null) {
                    completeCallback(new AssetBundleManagerLoadResult() {
                        IsSuccess = true,
                        ErrorMessage = "Already loaded"
                    });
                }
                return;
            }
            
            // Not having load callback for the bundle means we need to load right away
            LoadAssetInternal(assetBundleVariantName, progressCallback, completeCallback, null);
        }

        /// <summary>
        /// Subscribes a handler to the in-flight entry's completion event. LoadAssetBundleCoroutine
        /// adds the bundle to loadedAssetBundles before triggering completion, so the handler finds
        /// it. The ContainsKey guard skips the increment when the load failed and nothing was
        /// added.
        /// </summary>
        private void AddReferenceOnLoad(string assetBundleName) {
            loadAssetCallbacks[assetBundleName].loadAssetBundleCompleteEvent += (ILoadResult result) => {
                if (result.IsSuccess && loadedAssetBundles.ContainsKey(assetBundleName)) {
                    loadedAssetBundles[assetBundleName].referenceCount++;
                }
            };
        }
        
        /// <summary>
        /// Each call takes one reference on the bundle through LoadAssetBundle, whether or not the
        /// asset is found. The caller balances it with UnloadAssetBundle.
        /// </summary>
        public void LoadAsset<T>(string assetBundleName, string assetName, LoadAssetProgressDelegate progressCallback, LoadAssetCompleteDelegate<T> completeCallback) where T : Object {
            string assetBundleVariantName = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
            
            LoadAssetBundle(assetBundleVariantName, (float progress) => {
                if (progressCallback != null) {
                    progressCallback(progress);
                }
            },
            (ILoadResult result) => {
                if (result.IsSuccess) {
                    // The lookup succeeds because success is only reported once the bundle is
                    // already in loadedAssetBundles.
                    T loadedAsset = loadedAssetBundles[assetBundleVariantName].assetBundle.LoadAsset<T>(assetName);
                    // Unity's LoadAsset returns null when no asset of that name and type exists;
                    // this becomes a failed result, with the null still handed to the callback.
                    bool isSuccess = loadedAsset != null;
                    
                    if (completeCallback != null) {
                        completeCallback(new AssetBundleManagerLoadResult() {
                            IsSuccess = isSuccess,
                            ErrorMessage = isSuccess ? string.Empty : string.Format("Failed to load asset {0}", assetName)
                        }, loadedAsset);
                    }
                } else {
                    if (completeCallback != null) {
                        completeCallback(result, default(T));
                    }
                }
            });
        }

        /// <summary>
        /// Loads every asset of type T in the bundle. An empty array counts as failure but is still
        /// passed on; if the bundle itself failed, the callback gets null.
        /// </summary>
        public void LoadAllAssets<T>(string assetBundleName, LoadAllAssetsProgressDelegate progressCallback, LoadAllAssetsCompleteDelegate<T> completeCallback) where T : Object {
            string assetBundleVariantName = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
            
            LoadAssetBundle(assetBundleVariantName, (float progress) => {
                if (progressCallback != null) {
                    progressCallback(progress);
                }
            },
            (ILoadResult result) => {
                if (result.IsSuccess) {
                    T[] loadedAssets = loadedAssetBundles[assetBundleVariantName].assetBundle.LoadAllAssets<T>();
                    bool isSuccess = loadedAssets.Length > 0;
                    
                    if (completeCallback != null) {
                        completeCallback(new AssetBundleManagerLoadResult() {
                            IsSuccess = isSuccess,
                            ErrorMessage = isSuccess ? string.Empty : string.Format("No assets found with type {0}", typeof(T).ToString())
                        }, loadedAssets);
                    }
                } else {
                    if (completeCallback != null) {
                        completeCallback(result, null);
                    }
                }
            });
        }

        /// <summary>
        /// Progress is split evenly between the two stages. For example, bundle progress 0.6 is
        /// reported as 0.3, and scene progress 0.9 as 0.5 + 0.45 = 0.95.
        /// </summary>
        public void LoadLevel(string assetBundleName, string levelName, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback) {
            string assetBundleVariantName = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
            
            LoadAssetBundle(assetBundleVariantName, (float progress) => {
                if (progressCallback != null) {
                    // We got 50% progress just by loading the asset bundle, then we should start loading the
                    // level for another 50% progress.
                    progressCallback(progress * 0.5f);
                }
            },
            (ILoadResult result) => {
                if (result.IsSuccess) {
                    // The scene load starts only inside the success callback, because SceneManager
                    // can find a scene stored in a bundle only after that bundle is loaded.
                    engine.StartCoroutine(LoadLevelAsyncCoroutine(levelName, false, progressCallback, completeCallback));
                } else {
                    if (completeCallback != null) {
                        completeCallback(result);
                    }
                }
            });
        }
        
        /// <summary>
        /// Same flow as LoadLevel, except it passes true so the scene opens alongside the scenes
        /// already loaded.
        /// </summary>
        public void LoadLevelAdditive(string assetBundleName, string levelName, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback) {
            string assetBundleVariantName = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);

            LoadAssetBundle(assetBundleVariantName, (float progress) => {
                if (progressCallback != null) {
                    // We got 50% progress just by loading the asset bundle, then we should start loading the
                    // level for another 50% progress.
                    progressCallback(progress * 0.5f);
                }
            },
            (ILoadResult result) => {
                if (result.IsSuccess) {
                    engine.StartCoroutine(LoadLevelAsyncCoroutine(levelName, true, progressCallback, completeCallback));
                } else {
                    if (completeCallback != null) {
                        completeCallback(result);
                    }
                }
            });
        }

        /// <summary>
        /// Each call releases one reference. A name that is not loaded is ignored, including one
        /// whose load is still in flight.
        /// </summary>
        public void UnloadAssetBundle(string assetBundleName, bool unloadInstances) {
            string assetBundleVariantName = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
            
            UnloadAssetInternal(assetBundleVariantName, unloadInstances);
        }

        /// <summary>
        /// For example, with a count of 2, the first call leaves 1 and keeps the bundle. The second
        /// reaches 0, calls AssetBundle.Unload, and releases one reference on each dependency
        /// recorded at load time, recursing through their own dependencies. unloadInstances = true
        /// also destroys objects already loaded from the bundle.
        /// </summary>
        private void UnloadAssetInternal(string assetBundleName, bool unloadInstances) {
            if (loadedAssetBundles.ContainsKey(assetBundleName)) {
                LoadedAssetBundle loadedAssetBundle = loadedAssetBundles[assetBundleName];
                loadedAssetBundle.referenceCount--;
                
                if (loadedAssetBundle.referenceCount == 0) {
                    loadedAssetBundle.assetBundle.Unload(unloadInstances);
                    
                    for (int i = 0 ; i < loadedAssetBundle.dependencies.Length ; i++) {
                        UnloadAssetInternal(loadedAssetBundle.dependencies[i], unloadInstances);
                    }
                    
                    loadedAssetBundles.Remove(assetBundleName);
                }
            }
        }

        /// <summary>
        /// Called by LoadAssetBundle with a null chainedProgress, and recursively for each
        /// dependency with null callbacks and the parent's ChainedProgress. That parent is how a
        /// dependency's progress is linked to the bundle that needs it.
        /// </summary>
        private void LoadAssetInternal(string assetBundleName, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback, ChainedProgress chainedProgress) {
            string url = string.Format("{0}/{1}", remoteUrl, assetBundleName);
            // Reached mainly for dependencies already in memory. Each dependent bundle's load adds
            // one reference here, and its unload later removes it again.
            if (loadedAssetBundles.ContainsKey(assetBundleName)) {
                loadedAssetBundles[assetBundleName].referenceCount++;
                
                if (progressCallback != null) {
                    progressCallback(1.0f);
                }
                
                if (completeCallback != null) {
                    completeCallback(new AssetBundleManagerLoadResult() {
                        IsSuccess = true,
                        ErrorMessage = string.Empty
                    });
                }
                return;
            }
            // A dependency that is already in flight is attached to the parent's ChainedProgress
            // and gains its reference when it lands, instead of being requested a second time.
            if (loadAssetCallbacks.ContainsKey(assetBundleName) == true && chainedProgress != null) 
            {
                chainedProgress.AddChild(loadAssetCallbacks[assetBundleName]);
                AddReferenceOnLoad(assetBundleName);
                return;
            }

            // Dependency names are resolved to their variants so that the list stored in
            // LoadedAssetBundle matches the keys UnloadAssetInternal looks up.
            string[]          originalDependencies    = assetBundleManifest.GetAllDependencies(assetBundleName);
            for (int i = 0 ; i < originalDependencies.Length ; i++) {
                originalDependencies[i] = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, originalDependencies[i]);
            }
            ChainedProgress   chainProgress           = new ChainedProgress();
            if (completeCallback != null) {
                chainProgress.loadAssetBundleCompleteEvent += completeCallback;
            }
            if (progressCallback != null) {
                chainProgress.loadAssetBundleProgressEvent += progressCallback;
            }
            // Registered before the dependencies are visited and before the coroutine starts. The
            // coroutine reads this entry on every progress tick and at completion, and a recursive
            // visit that reaches this name joins it.
            loadAssetCallbacks.Add(assetBundleName, chainProgress);

            if (chainedProgress != null) {
                chainedProgress.AddChild(chainProgress);
            }

            // Dependency loads are started before this bundle's own request.
            for (int i = 0 ; i < originalDependencies.Length ; i++) {
                LoadAssetInternal(originalDependencies[i], null, null, chainProgress);
            }
            
            if (AssetBundleUtility.CheckAssetBundleExist(assetBundleName)) {
                string localPath = AssetBundleUtility.GetAssetLocalPath(assetBundleName);
                engine.StartCoroutine(LoadAssetBundleCoroutine(new WWW(localPath), assetBundleName, originalDependencies));
            } else {
                engine.StartCoroutine(LoadAssetBundleCoroutine(WWW.LoadFromCacheOrDownload(url, assetBundleManifest.GetAssetBundleHash(assetBundleName)), assetBundleName, originalDependencies));
            }
        }

        #region Coroutine
        
        /// <summary>
        /// Polls about every 10 ms. Once the AsyncOperation reports done, the result is always
        /// reported as success; this coroutine has no error path.
        /// </summary>
        private IEnumerator LoadLevelAsyncCoroutine(string levelName, bool isAdditive, LoadLevelProgressDelegate progressCallback, LoadLevelCompleteDelegate completeCallback) {
            AsyncOperation asyncOp = null;
            
            if (isAdditive) {
                asyncOp = SceneManager.LoadSceneAsync(levelName, LoadSceneMode.Additive);
            } else {
                asyncOp = SceneManager.LoadSceneAsync(levelName);
            }

            while (!asyncOp.isDone) {
                yield return new WaitForSeconds(0.01f);
                
                // We already got 50% progress just by loading the asset bundle
                if (progressCallback != null) {
                    progressCallback(0.5f + asyncOp.progress * 0.5f);
                }
            }
            
            if (completeCallback != null) {
                completeCallback(new AssetBundleManagerLoadResult() {
                    IsSuccess = true,
                    ErrorMessage = string.Empty
                });
            }
        }
        

        /// <summary>
        /// Waits for the request, then reads the asset named "AssetBundleManifest" from the
        /// downloaded manifest bundle. Success means only that the manifest is non-null;
        /// ErrorMessage carries the request's error text, empty or null on success.
        /// </summary>
        private IEnumerator LoadManifestCoroutine(WWW asyncWWW, AssetBundleManagerInitComplete completeCallback) {
            
            yield return asyncWWW;
            
            this.assetBundleManifest = (string.IsNullOrEmpty(asyncWWW.error) && asyncWWW.isDone) ? 
                                                            asyncWWW.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest") : 
                                                            null;

            if (completeCallback != null) {
                completeCallback(new AssetBundleManagerLoadResult() {
                    IsSuccess = this.assetBundleManifest != null,
                    ErrorMessage = asyncWWW.error
                });
            }
        }
         
         
        private IEnumerator RedirectLoadAssetBundleCoroutine(WWW asyncWWW, string assetBundleName, string[] dependencies) {
            
            // First wait until we got redirect url.
            yield return asyncWWW;
            
            if (asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error) && asyncWWW.responseHeaders.ContainsKey("LOCATION")) {
                
                yield return engine.StartCoroutine(LoadAssetBundleCoroutine(WWW.LoadFromCacheOrDownload(asyncWWW.responseHeaders["LOCATION"], assetBundleManifest.GetAssetBundleHash(assetBundleName)), assetBundleName, dependencies));
            } else {
                // Notify error
                ChainedProgress chainedProgress = loadAssetCallbacks[assetBundleName];
                loadAssetCallbacks.Remove(assetBundleName);
                chainedProgress.TriggerLoadAssetBundleCompleteEvent(new AssetBundleManagerLoadResult() {
                    IsSuccess = false,
                    ErrorMessage = asyncWWW.error
                });
            }
        }
        

        /// <summary>
        /// Keeps reporting progress to the bundle's in-flight entry until the request finishes or
        /// reports an error, then settles the outcome once.
        /// </summary>
        private IEnumerator LoadAssetBundleCoroutine(WWW asyncWWW, string assetBundleName, string[] dependencies) {
            while (!asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error)) {
                yield return new WaitForSeconds(0.01f);
                
                loadAssetCallbacks[assetBundleName].TriggerLoadAssetBundleProgressEvent(asyncWWW.progress);
            }

            // The entry is removed before completion fires, so handlers that ask for this bundle
            // again see it as loaded (or absent) rather than pending. After a failure nothing
            // remains, and a later request starts a fresh load.
            ChainedProgress chainedProgress = loadAssetCallbacks[assetBundleName];
            loadAssetCallbacks.Remove(assetBundleName);
            if (asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error) && asyncWWW.assetBundle != null) {
                // Added before completion fires so that AddReferenceOnLoad and the LoadAsset
                // handlers can find it. The starting count of 1 belongs to the request that
                // created the load.
                loadedAssetBundles.Add(assetBundleName, new LoadedAssetBundle(asyncWWW.assetBundle, dependencies));
                chainedProgress.TriggerLoadAssetBundleCompleteEvent(new AssetBundleManagerLoadResult() {
                    IsSuccess = true,
                    ErrorMessage = string.Empty
                });
            } else {
                chainedProgress.TriggerLoadAssetBundleCompleteEvent(new AssetBundleManagerLoadResult() {
                    IsSuccess = false,
                    ErrorMessage = asyncWWW.error
                });
            }
        }
        

        private IEnumerator LoadLocalAssetBundleCoroutine(string localAssetPath, string assetBundleName, string[] dependencies) {
            AssetBundleCreateRequest asyncOp = UnityEngine.AssetBundle.LoadFromFileAsync(localAssetPath);
            while (!asyncOp.isDone) {
                yield return new WaitForSeconds(0.01f);
                
                loadAssetCallbacks[assetBundleName].TriggerLoadAssetBundleProgressEvent(asyncOp.progress);
            }
            
            ChainedProgress     chainedProgress     = loadAssetCallbacks[assetBundleName];
            loadAssetCallbacks.Remove(assetBundleName);
            
            loadedAssetBundles.Add(assetBundleName, new LoadedAssetBundle(asyncOp.assetBundle, dependencies));
            chainedProgress.TriggerLoadAssetBundleCompleteEvent(new AssetBundleManagerLoadResult() {
                IsSuccess = true,
                ErrorMessage = string.Empty
            });
        }


        #endregion
        
        /// <summary>
        /// One record per bundle in memory. The count starts at 1, and dependencies holds the
        /// variant-resolved names released when the count reaches zero.
        /// </summary>
        private class LoadedAssetBundle {
            public UnityEngine.AssetBundle                                      assetBundle             = null;
            public int                                                          referenceCount          = 0;
            public string[]                                                     dependencies            = null;

            public LoadedAssetBundle(UnityEngine.AssetBundle assetBundle, string[] dependencies) {
                this.dependencies           = dependencies;
                this.assetBundle            = assetBundle;
                this.referenceCount         = 1;
            }
        }
        
        
        /// <summary>
        /// Result passed to every callback. ErrorMessage is empty, "Already loaded", a specific
        /// asset message, or the request's error text.
        /// </summary>
        private class AssetBundleManagerLoadResult : ILoadResult {


            public AssetBundleManagerLoadResult() {
            }

            public bool IsSuccess {
                get;
                set;
            }

            public string ErrorMessage {
                get;
                set;
            }
        }
    }
}
