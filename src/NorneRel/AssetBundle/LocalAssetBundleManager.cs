/*
 * Loads asset bundles only from the streaming assets folder, laid out as
 * AssetBundles/<platform>/<bundle>, and reads the manifest from that same folder. Init must finish
 * before loads can succeed; each request resolves the name to its active variant. It either joins
 * an in-flight load, adds a reference to a loaded bundle, or registers a ChainedProgress and
 * starts a coroutine for the bundle and each dependency. The coroutines move names from the
 * in-flight dictionary to the loaded one, and unloading releases a bundle and its dependencies
 * once its reference count reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace NorneRel.AssetBundle {
 
    public class LocalAssetBundleManager : IAssetBundleManager {
        
        /// <summary>
        /// Host whose StartCoroutine runs every manifest, bundle and scene load, since this class
        /// is not a component.
        /// </summary>
        private MonoBehaviour                                                engine;
        /// <summary>
        /// Null until LoadManifestCoroutine loads it; LoadAssetBundle and GetAssetBundleNames treat
        /// null as "not initialised".
        /// </summary>
        private AssetBundleManifest                                          assetBundleManifest    = null;
        /// <summary>
        /// Used by every GetActiveVariantName call, so all dictionary keys and stored dependency
        /// names are variant-resolved.
        /// </summary>
        private string[]                                                     variants               = null;

        /// <summary>
        /// In-flight loads keyed by variant name; each ChainedProgress gathers the handlers of
        /// every caller waiting on that bundle.
        /// </summary>
        private Dictionary<string, ChainedProgress>                          loadAssetCallbacks     = new Dictionary<string, ChainedProgress>();
        /// <summary>
        /// Bundles in memory with their reference counts; entries are added only after a successful
        /// load.
        /// </summary>
        private Dictionary<string, LoadedAssetBundle>                        loadedAssetBundles     = new Dictionary<string, LoadedAssetBundle>();

        
        public LocalAssetBundleManager(MonoBehaviour engine) 
        {
            this.engine = engine;
        }

        /// <summary>
        /// No remote source exists here. The manifest is the bundle at
        /// "&lt;streamingAssets&gt;/AssetBundles/&lt;platform&gt;/&lt;platform&gt;", and the result
        /// arrives later through completeCallback.
        /// </summary>
        public void Init(string[] variants, AssetBundleManagerInitComplete completeCallback) {
            this.variants = variants;
            string url = string.Format ("{0}/{1}/{2}/{2}", Application.streamingAssetsPath, "AssetBundles", AssetBundleUtility.GetPlatformName());
            engine.StartCoroutine(LoadManifestCoroutine(new WWW(url), completeCallback));
        }
        
        public string[] GetAssetBundleNames() {
            if (assetBundleManifest == null) {
                return null;
            }
            return assetBundleManifest.GetAllAssetBundles();
        }
        
        /// <summary>
        /// Needs no manifest, so it returns true even before Init has finished.
        /// </summary>
        public bool CheckIfDownloaded(string assetBundleName) {
            // We'll always treat local assets as downloaded
            return true;
        }
        
        /// <summary>
        /// Order matters: an in-flight load is joined before the loaded dictionary is checked, and
        /// a new load starts only when neither holds the name.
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
            
            // The reference-counting handler is subscribed before the caller's callbacks are added
            // to the same event.
            if (loadAssetCallbacks.ContainsKey(assetBundleVariantName)) {
                AddReferenceOnLoad(assetBundleVariantName);
                loadAssetCallbacks[assetBundleVariantName].loadAssetBundleProgressEvent += progressCallback;
                loadAssetCallbacks[assetBundleVariantName].loadAssetBundleCompleteEvent += completeCallback;
                return;
            }
            
            // An already loaded bundle is reported as successful and its reference count is
            // raised.
            if(loadedAssetBundles.ContainsKey(assetBundleVariantName)) {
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
        
        // A caller joining a pending load gains its reference once that load succeeds.
        private void AddReferenceOnLoad(string assetBundleName) {
            // The ContainsKey guard skips the increment after a failed load, when
            // LoadAssetBundleCoroutine added nothing.
            loadAssetCallbacks[assetBundleName].loadAssetBundleCompleteEvent += (ILoadResult result) => {
                if (result.IsSuccess && loadedAssetBundles.ContainsKey(assetBundleName)) {
                    loadedAssetBundles[assetBundleName].referenceCount++;
                }
            };
        }
        
        /// <summary>
        /// Holds one bundle reference per call even when the asset is missing; UnloadAssetBundle
        /// releases it.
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
                    // Safe to index, because success is only reported once the bundle is in
                    // loadedAssetBundles.
                    T loadedAsset = loadedAssetBundles[assetBundleVariantName].assetBundle.LoadAsset<T>(assetName);
                    // A null result from Unity's LoadAsset (no asset with that name and type) is
                    // reported as failure, with the null still passed on.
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
        /// Returns every asset of type T. An empty array counts as failure but is still passed on;
        /// on bundle failure the callback gets null.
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
        /// Bundle progress fills 0 to 0.5 and scene progress fills 0.5 to 1; for example, 0.4 on
        /// the bundle is reported as 0.2.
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
                    // Runs only after the bundle is loaded, since a scene stored in a bundle can
                    // be found only then.
                    engine.StartCoroutine(LoadLevelAsyncCoroutine(levelName, false, progressCallback, completeCallback));
                } else {
                    if (completeCallback != null) {
                        completeCallback(result);
                    }
                }
            });
        }
        
        /// <summary>
        /// Differs from LoadLevel only by passing true, which opens the scene additively.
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
        /// Releases one reference per call; names not in memory are ignored.
        /// </summary>
        public void UnloadAssetBundle(string assetBundleName, bool unloadInstances) {
            string assetBundleVariantName = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, assetBundleName);
            
            UnloadAssetInternal(assetBundleVariantName, unloadInstances);
        }

        /// <summary>
        /// For example, a count of 1 drops to 0: the bundle is unloaded, each recorded dependency
        /// loses one reference (possibly unloading in turn), and the entry is removed.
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
        /// Entry point for new loads and for the recursive dependency visits, which pass null
        /// callbacks and the parent's ChainedProgress.
        /// </summary>
        private void LoadAssetInternal(string assetBundleName, LoadAssetBundleProgressDelegate progressCallback, LoadAssetBundleCompleteDelegate completeCallback, ChainedProgress chainedProgress) {
            string assetPath = string.Format("{0}/{1}/{2}/{3}", Application.streamingAssetsPath, "AssetBundles", AssetBundleUtility.GetPlatformName(), assetBundleName);
            // Only adds a reference, without invoking callbacks. LoadAssetBundle filters out
            // loaded bundles first, so only dependency visits arrive here.
            if (loadedAssetBundles.ContainsKey(assetBundleName)) {
                loadedAssetBundles[assetBundleName].referenceCount++;
                
                return;
            }
            
            // A pending bundle is joined rather than reloaded. The joiner's callbacks are added,
            // and its progress is linked under the parent when one is given.
            if (loadAssetCallbacks.ContainsKey(assetBundleName)) {
                ChainedProgress pendingProgress = loadAssetCallbacks[assetBundleName];
                AddReferenceOnLoad(assetBundleName);
                if (completeCallback != null) {
                    pendingProgress.loadAssetBundleCompleteEvent += completeCallback;
                }
                if (progressCallback != null) {
                    pendingProgress.loadAssetBundleProgressEvent += progressCallback;
                }
                if (chainedProgress != null) {
                    chainedProgress.AddChild(pendingProgress);
                }
                return;
            }
            
            // Names are replaced by their variants so unloading finds the same keys.
            string[]          originalDependencies   = assetBundleManifest.GetAllDependencies(assetBundleName);
            for (int i = 0 ; i < originalDependencies.Length ; i++) {
                originalDependencies[i] = AssetBundleUtility.GetActiveVariantName(assetBundleManifest, variants, originalDependencies[i]);
            }
            ChainedProgress   chainProgress          = new ChainedProgress();
            if (completeCallback != null) {
                chainProgress.loadAssetBundleCompleteEvent += completeCallback;
            }
            if (progressCallback != null) {
                chainProgress.loadAssetBundleProgressEvent += progressCallback;
            }
            // Must be registered before the coroutine starts, because the coroutine reads this
            // entry for progress and completion.
            loadAssetCallbacks.Add(assetBundleName, chainProgress);

            if (chainedProgress != null) {
                chainedProgress.AddChild(chainProgress);
            }

            engine.StartCoroutine(LoadAssetBundleCoroutine(new WWW(assetPath), assetBundleName, originalDependencies));
            for (int i = 0 ; i < originalDependencies.Length ; i++) {
                LoadAssetInternal(originalDependencies[i], null, null, chainProgress);
            }
        }

        #region Coroutine

        /// <summary>
        /// Polls about every 10 ms; for example, scene progress 0.6 is reported as 0.8. Completion
        /// is always reported as success.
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
        /// The manifest counts as loaded only if no error occurred and the bundle holds an asset
        /// named "AssetBundleManifest".
        /// </summary>
        private IEnumerator LoadManifestCoroutine(WWW asyncWWW, AssetBundleManagerInitComplete completeCallback) {			
			yield return asyncWWW;
            assetBundleManifest = (string.IsNullOrEmpty(asyncWWW.error) && asyncWWW.isDone) ? asyncWWW.assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest") : null;

            if (completeCallback != null) {
                completeCallback(new AssetBundleManagerLoadResult() {
                    IsSuccess = assetBundleManifest != null,
                    ErrorMessage = asyncWWW.error
                });
            }
        }

        /// <summary>
        /// Reports progress to the bundle's in-flight entry each tick until the request completes
        /// or fails.
        /// </summary>
        private IEnumerator LoadAssetBundleCoroutine(WWW asyncWWW, string assetBundleName, string[] dependencies) {
            while (!asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error)) {
                yield return new WaitForSeconds(0.01f);
                
                loadAssetCallbacks[assetBundleName].TriggerLoadAssetBundleProgressEvent(asyncWWW.progress);
            }

            // Removed before completion fires, so handlers never see the bundle as pending; after
            // a failure a later request starts over.
            ChainedProgress chainedProgress = loadAssetCallbacks[assetBundleName];
            loadAssetCallbacks.Remove(assetBundleName);
            if (asyncWWW.isDone && string.IsNullOrEmpty(asyncWWW.error) && asyncWWW.assetBundle != null) {
                // Added before completion fires so that reference-counting and asset-loading
                // handlers find the bundle.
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
        #endregion

        /// <summary>
        /// The count starts at 1 for the load that created the record; dependencies are released
        /// when the count reaches zero.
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
        /// Result shape shared by every callback: a success flag and an error or status text.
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
