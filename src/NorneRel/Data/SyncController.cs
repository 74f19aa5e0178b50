/*
 * Routes each data module's save and load to a local file, to the data center's key-value set, or
 * to both, according to the module's SyncMode. It does this by building SyncRequest objects with
 * the nested builder and calling Sync, and it runs the module's callbacks from each request's
 * completion callback. It also pushes and pulls the whole user data set to and from the backend at
 * a URL built from the user ID, raising SyncedToServer or SyncedFromServer when those requests
 * finish. The data center is not given to the constructor: SetDataCenterReference must be called
 * before any ONLINE or BOTH request, since those paths read it.
 */
using System;
using UnityEngine;

namespace NorneRel.Data
{
    /// <summary>
    /// Handles the synchronizing of data from and to datacubes and user account storage.
    /// </summary>
	public class SyncController : ISyncController
    {
        /// <summary>
        /// Stays null until SetDataCenterReference is called, and returns to null after Dispose.
        /// </summary>
        private IDataCenter dataCenter;
        private ILocalStorage localStorage;        
        private IBackendHandler backendHandler;

        /// <summary>
        /// Passed to local storage when reading in SyncFromFile, and when writing in SyncToFile on
        /// non-debug builds.
        /// </summary>
        private string cipherKey = "<cipher-key>";

        /// <summary>
        /// Raised with the completed request, including a SyncFail when no backend handler is
        /// present, so listeners must check Successful.
        /// </summary>
        public event Action<ISyncRequest> SyncedToServer;
        public event Action<ISyncRequest> SyncedFromServer;
        
        public SyncController(ILocalStorage locStorage, IBackendHandler backendHandler)
        {
            localStorage = locStorage;
            this.backendHandler = backendHandler;
        }

        /// <summary>
        /// After Dispose, SyncFromFile logs a warning and returns without calling its callback,
        /// SyncToFile does nothing, and server syncs complete as SyncFail. The backend handler's
        /// callbacks are cleared before the reference is dropped.
        /// </summary>
        public void Dispose()
        {
            SyncedToServer = null;
            SyncedFromServer = null;

            dataCenter = null;
            localStorage = null;

            if (backendHandler != null)
            {
                backendHandler.ClearRegisteredCallbacks();
            }
            backendHandler = null;
        }
        
        /// <summary>
        /// Sets the data center reference.
        /// </summary>
        /// <param name="dataCenter">Data center.</param>
        public void SetDataCenterReference(IDataCenter dataCenter)
        {
            this.dataCenter = dataCenter;
        }
        
        /// <summary>
        /// Makes the save request for the object.
        /// </summary>
        /// <param name="module">The module to save.</param>
        public void MakeSaveRequest(IDataModule module)
        {
            // OFFLINE writes only the file, ONLINE only the key-value set, and BOTH writes the
            // file first and then the key-value set. A mode outside these three builds no request,
            // so OnSaveComplete is never called.
            SyncMode syncMode = module.GetSyncMode();
            ISyncRequest request = null;

            if (syncMode == SyncMode.OFFLINE)
            {
                // module.Serialize runs here, while the request is built, so the file receives the
                // module's state at the moment of this call.
                request = new SyncRequest<SyncToFileRequest>.Builder()
                            .WithModuleID(module.GetID())
                            .WithLocalStorageReference(localStorage)
                            .WithURL(module.GetLocalPath())
                            .WithData(module.Serialize())
                            .WithOnCompleteCallback(completedRequest => {
                                module.OnSaveComplete(completedRequest.Successful);
                            })
                            .Build();
            }
            else if(syncMode == SyncMode.ONLINE)
            {
                // The key-value request carries only the module ID and the data center;
                // SyncToKVRequest looks up the module itself and generates its operations.
                request = new SyncRequest<SyncToKVRequest>.Builder()
                            .WithModuleID(module.GetID())
                            .WithDataCenterReference(dataCenter)
                            .WithOnCompleteCallback(completedRequest => {
                                module.OnSaveComplete(completedRequest.Successful);
                            })
                            .Build();
            }
            else if(syncMode == SyncMode.BOTH)
            {
                request = new SyncRequest<SyncToFileRequest>.Builder()
                            .WithModuleID(module.GetID())
                            .WithLocalStorageReference(localStorage)
                            .WithURL(module.GetLocalPath())
                            .WithData(module.Serialize())
                            .WithOnCompleteCallback(completedRequest => {
                                // The key-value step is built and started inside the file
                                // callback, so it runs only after a successful file save. The
                                // module gets exactly one OnSaveComplete: from the key-value step,
                                // or false here if the file save failed.
                                if(completedRequest.Successful)
                                {
                                    ISyncRequest kvSyncRequest = new SyncRequest<SyncToKVRequest>.Builder()
                                    .WithModuleID(module.GetID())
                                    .WithDataCenterReference(dataCenter)
                                    .WithOnCompleteCallback(kvRequest => { module.OnSaveComplete(kvRequest.Successful); })
                                    .Build();

                                    kvSyncRequest.Sync();
                                }
                                else
                                {
                                    module.OnSaveComplete(false);
                                }
                            })
                            .Build();
            }

            if(request != null)
            {
                request.Sync();
            }
        }

        /// <summary>
        /// Makes the load request for the object.
        /// </summary>
        /// <param name="module">The module to load.</param>
        public void MakeLoadRequest(IDataModule module)
        {
            // Loading follows the same three modes. An unknown mode builds no request, so
            // OnLoadComplete is never called.
            SyncMode syncMode = module.GetSyncMode();
            ISyncRequest request = null;

            if (syncMode == SyncMode.OFFLINE)
            {
                request = new SyncRequest<SyncFromFileRequest>.Builder()
                            .WithModuleID(module.GetID())
                            .WithLocalStorageReference(localStorage)
                            .WithURL(module.GetLocalPath())
                            .WithOnCompleteCallback(completedRequest => {
                                if(completedRequest.Successful)
                                {
                                    module.Deserialize(completedRequest.Result);
                                }
                                else
                                {
                                    // A missing or empty file counts as a failure, so the module
                                    // falls back to its default data. OnLoadComplete still
                                    // receives false.
                                    module.GenerateDefaultData();
                                }

                                module.OnLoadComplete(completedRequest.Successful);
                            })
                            .Build();
            }
            else if(syncMode == SyncMode.ONLINE)
            {
                request = new SyncRequest<SyncFromKVRequest>.Builder()
                            .WithModuleID(module.GetID())
                            .WithDataCenterReference(dataCenter)
                            .WithOnCompleteCallback(completedRequest => {
                                if(completedRequest.Successful)
                                {
                                    // SyncFromKVRequest always reports success, so on this path
                                    // LoadFromKV always runs.
                                    module.LoadFromKV();
                                }                               

                                module.OnLoadComplete(completedRequest.Successful);
                            })
                            .Build();
            }
            else if(syncMode == SyncMode.BOTH)
            {
                request = new SyncRequest<SyncFromFileRequest>.Builder()
                            .WithModuleID(module.GetID())
                            .WithLocalStorageReference(localStorage)
                            .WithURL(module.GetLocalPath())
                            .WithOnCompleteCallback(completedRequest => {
								// When the data center revision is -1, the module takes the file
								// contents, or defaults if the file read failed. Otherwise it
								// loads from the key-value set and ignores the file contents.
								if (dataCenter.GetRevision() == -1) 
								{
									if (completedRequest.Successful)
									{
										module.Deserialize(completedRequest.Result);
									}
									else
									{
										module.GenerateDefaultData();
									}
								} 
								else
								{
									module.LoadFromKV();
								}
                                // Reports the file read's success even when the data came from the
                                // key-value set instead.
                                module.OnLoadComplete(completedRequest.Successful);
                            })
                            .Build();
            }

            if(request != null)
            {
                request.Sync();
            }
        }

		/// <summary>
		/// Syncs the from server.
		/// </summary>
        public void SyncFromServer()
        {
			ISyncRequest request;

			// Without a backend handler, a SyncFail completes right away with Successful false and
			// this message as Result, so SyncedFromServer listeners still hear about the failure.
			if (backendHandler == null)
			{
				request = new SyncRequest<SyncFail>.Builder().WithResult("[SyncController]BackendHandler can't be null when syncing from server.")
															 .WithOnCompleteCallback(OnSyncedFromServer)
															 .Build();
            }
			else
			{
				// The URL depends on the backend's user ID and the configured environment; see
				// GetUserDataURL.
				string url = GetUserDataURL(backendHandler.GetUserID());

				request = new SyncRequest<SyncFromServerRequest>.Builder().WithBackendHandlerReference(backendHandler)
	                                                                      .WithURL(url)
	                                                                      .WithOnCompleteCallback(OnSyncedFromServer)
	                                                                      .Build();
			}

			request.Sync();
        }

		/// <summary>
		/// Syncs to server.
		/// </summary>
        public void SyncToServer(string operations)
        {
			ISyncRequest request;

			if (backendHandler == null)
			{
				request = new SyncRequest<SyncFail>.Builder().WithResult("[SyncController]BackendHandler can't be null when syncing to server.")																 
	                                                     	 .WithOnCompleteCallback(OnSyncedToServer)
	                                                     	 .Build();
			}
			else
			{
				string url = GetUserDataURL(backendHandler.GetUserID());

				// The operations string becomes the body of a PUT sent by SyncToServerRequest.
				request = new SyncRequest<SyncToServerRequest>.Builder().WithBackendHandlerReference(backendHandler)
																 		.WithURL(url)
																 		.WithData(operations)
																 		.WithOnCompleteCallback(OnSyncedToServer)
																 		.Build();
			}

			request.Sync();
        }

        /// <summary>
        /// Syncs the from file.
        /// </summary>
        public void SyncFromFile<T>(string fileName, Action<T> onSyncComplete)
        {
            if (localStorage == null)
            {
                Debug.LogWarning("[SyncController]SyncController.SyncFromFile | Trying to load data when localStorage is null.");
                return;
            }

            // The name is first tried as given, then with ".xml" appended. For example, "Gold" is
            // looked up as "Gold" and then as "Gold.xml".
            string result = localStorage.LoadData(fileName, cipherKey);

            if (string.IsNullOrEmpty(result))
            {
                result = localStorage.LoadData(fileName + ".xml", cipherKey);
            }

            T data;

            if (string.IsNullOrEmpty(result))
            {
                Debug.LogWarning("[SyncController]SyncController.SyncFromFile | Did not find any cached data for '" + fileName + "'");
                // When neither file has content, the callback receives default(T), which is null
                // for reference types.
                data = default(T);
            }
            else
            {
                data = DataSerializer.GetSerializer().Deserialize<T>(result);
            }


            if(onSyncComplete != null)
            {
                onSyncComplete(data);
            }
        }

        /// <summary>
        /// Syncs the user data to file derpending on the given dataCenter.
        /// </summary>
        public void SyncToFile(string fileName, object dataObject, bool optimizedSync = true)
        {
            if (localStorage == null)
            {
                return;
            }

            // Debug builds save with an empty key, and other builds save with cipherKey.
            // optimizedSync drives both the optimized file save and the optimized cryptography
            // flags.
            localStorage.SaveUserData(dataObject, fileName, Debug.isDebugBuild? string.Empty : cipherKey, optimizedSync, optimizedSync);
        }

        protected virtual void OnSyncedToServer(ISyncRequest syncRequest)
        {
            // Copying the delegate to a local before the null check keeps the check and the call
            // on the same invocation list.
            var onSyncedToServerDelegate = SyncedToServer;

            if (onSyncedToServerDelegate != null)
            {
                onSyncedToServerDelegate(syncRequest);
            }
        }

        protected virtual void OnSyncedFromServer(ISyncRequest syncRequest)
        {
            var onSyncedFromServerDelegate = SyncedFromServer;

            if (onSyncedFromServerDelegate != null)
            {
                onSyncedFromServerDelegate(syncRequest);
            }
        }

		/// <summary>
		/// Builds the backend URL from the Datacubes base URL, the game name and the user ID. With
		/// base "B", game "G" and user "U", production gives "B/v2/users/U/G", and every other
		/// environment gives "B/v2/games/G/users/U".
		/// </summary>
		private string GetUserDataURL(string userID)
		{
		    if (ServicesConfig.inst.TargetDataServer == ServicesConfigData.Environment.Production)
		    {
                return string.Format("{0}/v2/users/{1}/{2}", ServicesConfig.inst.GetURL(ServicesConfigData.Server.Datacubes),
		            userID, ServicesConfig.inst.GameName);
		    }

            return string.Format("{0}/v2/games/{1}/users/{2}", ServicesConfig.inst.GetURL(ServicesConfigData.Server.Datacubes),
                            ServicesConfig.inst.GameName, userID);            
		}
    }
}
