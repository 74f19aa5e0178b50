using System;
using System.Collections.Generic;
using System.Text;
using NorneRel.Utilities;
using NorneRel.Utilities.Mono;
using UnityEngine;

namespace NorneRel.Data {

	/// <summary>
	/// Class that acts as the regulatory body for all data (?)
	/// </summary>
	public class DataCenter : IDataCenter, IDataCenterExtensionMethods {		// coupling only through interface
		/// <summary>
		/// Static, so it affects every instance. When true, a successful server reply goes down the
		/// failure path for both pull and push.
		/// </summary>
		public static bool simulateServerFail = false;				//!<Set this to force the DataCenter to think the server is offline
		#region Properties

		//HACK This is for the event to be registered before we initialize module pool
		public event Action OnPullStartEvent;
		public event Action OnPushStartEvent;       
		public event Action OnTransferOfflineFinishedEvent;
		public event Action<bool> OnPullFinishEvent;
		public event Action<bool> OnPushFinishEvent;
		public event Action<bool> OnInitComplete;

		/// <summary>
		/// Keyed by module GetID(); Register keeps the first module for an ID and ignores later
		/// ones.
		/// </summary>
		private Dictionary<string, IDataModule> modulePool;
		private IKeyValueStorage kvCore;
		private ISyncController syncController;
		private BatchProcessor<IOperationRequest> batchProcessor;
		private MonoUtility engine;
		private DataTransfer dataTransfer;
		private string kvFileName = "kv-data.json";
		/// <summary>
		/// The revision is kept inside the key-value data under this key, so it is written to file
		/// and read back together with the data.
		/// </summary>
		private string kvRevisionKey = "revision";
		private bool pushOperationsLocked;
		private bool pullOperationsLocked;
		protected string accessToken;
		/// <summary>
		/// -1 means no revision is known yet. While it is -1, Push turns into a Pull, and
		/// QueueForBatchPost and UpdateKV drop their input.
		/// </summary>
		protected int revision = -1;
        /// <summary>
        /// Assigned only in ProcessInit; until then Push and Pull return without doing anything.
        /// </summary>
        private bool isOnline;

		/// <summary>
		/// Each of the three counters, once at its maximum, stops further attempts. A success,
		/// regaining focus or Initialize resets it.
		/// </summary>
		private int maxFailedInitPullAttemptsAllowed = 5;
		private int failedInitPullAttempts;

		private int maxFailedPullAttemptsAllowed = 5;
		private int failedPullAttempts;

		private int maxFailedPushAttemptsAllowed = 5;
		private int failedPushAttempts;

		#endregion

		#region Constructor

		/// <summary>
		/// initialize the constructor
		/// </summary>
		public DataCenter () {
			//when only interface is passed in, constructor injection not possible
			modulePool = new Dictionary<string, IDataModule> ();

		}

		#endregion

		#region Interface Implementation
		/// <summary>
		/// The old controller is unhooked and disposed before the new one is hooked, so completion
		/// handlers are never subscribed twice. value must not be null.
		/// </summary>
		public IDataCenterExtensionMethods WithSyncController(ISyncController value) {
			if (syncController != null) {
				syncController.SyncedToServer -= HandleOnSyncToServerCompleted;
				syncController.SyncedFromServer -= HandleOnSyncFromServerCompleted;
				syncController.Dispose ();
				syncController = null;
			}

			syncController = value;
			syncController.SetDataCenterReference (this);
			syncController.SyncedToServer += HandleOnSyncToServerCompleted;
			syncController.SyncedFromServer += HandleOnSyncFromServerCompleted;
            return this;
		}

		/// <summary>
		/// The old engine is always unregistered. When AutoPushInterval is 0 or less, value is not
		/// kept, so there is no timed push and no focus handling.
		/// </summary>
		public IDataCenterExtensionMethods WithMonoEngine(MonoUtility value) {
            
			if (engine != null) {
				engine.UnregisterCallback (Push);
				engine.OnApplicationFocusEvent -= HandleOnApplicationFocusEvent;
				engine = null;
			}

            if (ServicesConfig.inst.AutoPushInterval > 0) {
                engine = value;
                engine.RegisterForRepeatedCallback(Push, ServicesConfig.inst.AutoPushInterval);
                engine.OnApplicationFocusEvent += HandleOnApplicationFocusEvent;
            }

            return this;
		}

		/// <summary>
		/// Losing focus flushes pending operations. Regaining it clears all failure counters, so
		/// syncing that hit a limit can start again.
		/// </summary>
		void HandleOnApplicationFocusEvent (bool focusStatus) {
			if(!focusStatus){
				Push ();
			} else {
				//When user foregrounds, reset the failed attempts
				failedPullAttempts = 0;
				failedPushAttempts = 0;
				failedInitPullAttempts = 0;
			}

		}

        /// <summary>
        /// Order matters: the cached KV is loaded first because its handler sets the revision and
        /// may raise OnInitComplete. Modules load from that data, and only then does the online
        /// pull start.
        /// </summary>
        public void ProcessInit(bool runOnlineInitProcess = true) {
            BenchmarkTimeGatherer.StartBatch("Data Cubes Init (Cached)");
            LoadKVFromFile();
			LoadAll ();

            //If we should attempt an online pull,
            //we flag the DataCenter as online.
            //This guards against attempts to push data
            //if we can't pull anything into the datacubes.
            isOnline = runOnlineInitProcess;

            if (runOnlineInitProcess) {
                BenchmarkTimeGatherer.StartBatch("Data Cubes Init");
                //Getting Updates
                Pull();
            }

            // Skipped if the file or server handler already ran synchronously. HasInitialized
            // makes OnInitComplete fire at most once per Initialize.
            if (!HasInitialized) {
                HasInitialized = true;
                if (OnInitComplete != null) {
                    OnInitComplete(false);//"false" indicate failure of sync (even though that might not be the case)
                }
                BenchmarkTimeGatherer.EndBatch("Data Cubes Init (Cached)");
            }
		}

        public bool HasInitialized { get; private set; }

        /// <summary>
        /// Must run before ProcessInit, since it creates the batch processor, KV core and data
        /// transfer that ProcessInit relies on. Modules, the sync controller and the engine are
        /// left as they are.
        /// </summary>
        public IDataCenterExtensionMethods Initialize() {
			if(batchProcessor != null) {
				batchProcessor.Dispose ();
			}

			batchProcessor = new BatchProcessor<IOperationRequest>();
			
			if(kvCore != null) {
				kvCore.Dispose ();
			}

			kvCore = new KeyValueStorage();			
			dataTransfer = new DataTransfer (this);

			revision = -1;
			HasInitialized = false;

			pullOperationsLocked = false;
			pushOperationsLocked = false;

			failedInitPullAttempts = 0;
			failedPullAttempts = 0;
			failedPushAttempts = 0;

            return this;
		}
		
		public void SetAccessToken (string accessToken) {
			this.accessToken = accessToken;
		}

		/// <summary>
		/// After this, modulePool and the other fields are null, so the instance must not be used
		/// again.
		/// </summary>
		public void Dispose () {
			if(modulePool != null) {
				modulePool.Clear ();
			}

			modulePool = null;

			if(batchProcessor != null) {
				batchProcessor.Dispose ();
			}

			batchProcessor = null;

			if(kvCore != null) {
				kvCore.Dispose ();
			}

			kvCore = null;

			if(syncController != null) {
				syncController.Dispose ();
			}

			syncController = null;
		}
		#endregion
		
		#region IDataCenter

		/// <summary>
		/// Regsiter a data module with DataCenter.
		/// </summary>
		/// <param name="module">Module.</param>
		public void Register (IDataModule module) {
			// A duplicate ID is logged and ignored; the module already registered stays.
			if (modulePool.ContainsKey (module.GetID ())) {
				Debug.LogWarning("[DataCubes]DataCenter.Register | Duplicate module with key '" + module.GetID() + "' found.");
				return;
			}
			
			modulePool.Add (module.GetID (), module);
		}

		/// <summary>
		/// Fetch a module using a unique module ID.
		/// </summary>
		/// <returns>The data module.</returns>
		/// <param name="moduleID">Module ID.</param>
		public IDataModule GetDataModule (string moduleID) {
			if (!modulePool.ContainsKey (moduleID)) {
				Debug.LogWarning("[DataCubes]DataCenter.GetDataModule | Module with key '" + moduleID + "' not found.");
				return null;
			}
			return modulePool[moduleID];
		}

		/// <summary>
		/// Manually give data sync instruction for a module to save to its cube
		/// </summary>
		public void Save (IDataModule module) {
			// Without a controller the module is told at once that the save failed.
			if (syncController == null) {
				Debug.LogWarning("[DataCubes]DataCenter.Save | SyncController can't be null.");
                module.OnSaveComplete(false);
				return;
			}
			syncController.MakeSaveRequest (module);
		}

		/// <summary>
		/// Manually give data sync instruction for a module to load from its cube
		/// </summary>
		public void Load (IDataModule module) {
			if (syncController == null) {
                Debug.LogWarning("[DataCubes]DataCenter.Load | SyncController can't be null.");
                module.OnLoadComplete(false);
				return;
			}
				syncController.MakeLoadRequest (module);
		}
		/// <summary>
		/// Saves All registered modules.
		/// </summary>
		public void SaveAll () {
			foreach (IDataModule mod in GetRegisteredModules()) {
				mod.Save();
			}
		}

		/// <summary>
		/// Loads All registered modules.
		/// </summary>
		public void LoadAll () {
			foreach (IDataModule mod in GetRegisteredModules()) {
				mod.Load ();
			}
		}

		/// <summary>
		/// Loads the OFFLINE syncmode modules from file then merges with online data.
		/// Should be called after processes from other SDK components.
		/// </summary>
		public void LoadFromFile () {
			foreach (IDataModule mod in GetRegisteredModules()) {
				// Only BOTH modules have a file copy to merge with online data.
				if (mod.GetSyncMode() == SyncMode.BOTH) {
					//loads from file
                    mod.LoadFromFile();
				}
			}

			//Trigger a Push and have the default merger
			// to determine what to do with the loaded offline data
			Push();
		}

		/// <summary>
		/// Checks run in this order: offline, push failure limit, either lock, unknown revision,
		/// then missing controller.
		/// </summary>
		public void Push () {
            if (!isOnline) {
                return;
            }

			if(FailedPushAttemptsReachedLimit()) {
				pushOperationsLocked = false;
				//NOTE: Not sure if we should broadcast an event here
				
				return;
			}


			if (pushOperationsLocked || pullOperationsLocked) {
				return;
			}
			
			// With no revision the push becomes a pull, counted as an init pull attempt. After
			// five of these Push simply returns until a successful pull or a refocus resets the
			// counter.
			if (revision == -1) {
				if(!FailedInitPullAttemptsReachedLimit ()) {
					if(Debug.isDebugBuild)
						Debug.LogWarning("[DataCubes]DataCenter.Push | Revision number is -1. This means initial Pull failed or was never called. Initiating a Pull request.");
					failedInitPullAttempts++;
					Pull ();
				}
				return;
			}
			
			if (syncController == null) {
				Debug.LogWarning("[DataCubes]DataCenter.Push | SyncController can't be null.");
				return;
			}
			
			// Set before SyncToServer. It is released in HandleOnSyncToServerCompleted, or right
			// away below when there is nothing to send.
			pushOperationsLocked = true;
			if(OnPushStartEvent != null) {
				OnPushStartEvent();
			}
			
			//Fetch what operations to fufill from the batch processor.
			IOperationRequest[] operations = batchProcessor.GetNextBatch(batchProcessor.TotalCount, true);
			
			//Only submit if there's atleast one operation to send.
			if (operations.Length > 0) {
				//Save the current KV to "backup" KV file
				//If any problems occur in the sync process,
				//premium data shouldn't be lost.
				SaveKVToFile();
				
				//Build JSON string that will contain operation requests
				string opData = BuildOperationsData(operations);
				
				//Sync this data to the server
				syncController.SyncToServer(opData);
			} else {
				// An empty queue still ends the push, reported as false.
				if(OnPushFinishEvent != null) {
					OnPushFinishEvent(false);
				}
				pushOperationsLocked = false;
			}
		}
		
		/// <summary>
		/// The limit and lock paths report OnPullFinishEvent(false). A missing controller returns
		/// without any event.
		/// </summary>
		public void Pull () {
			
            if (!isOnline) {
                return;
            }

			if(FailedPullAttemptsReachedLimit()) {
				pullOperationsLocked = false;
				if(OnPullFinishEvent != null) {
					OnPullFinishEvent(false);
				}
				return;
			}
			
			if (pushOperationsLocked || pullOperationsLocked) {
				if(OnPullFinishEvent != null) {
					OnPullFinishEvent(false);
				}
				return;
			}
			
			if (syncController == null) {
				if(Debug.isDebugBuild)
					Debug.LogWarning("[DataCubes]DataCenter.Pull | SyncController can't be null.");
				return;
			}
			
			pullOperationsLocked = true;
			if(OnPullStartEvent != null) {
				OnPullStartEvent();
			}
			
			//Initiate a Sync process from the server.
			syncController.SyncFromServer();
		}

		
		/// <summary>
		/// Requests are dropped, not deferred, until a revision is known.
		/// </summary>
		public void QueueForBatchPost (IOperationRequest[] requests) {
			
			if (batchProcessor == null) {
				if(Debug.isDebugBuild)
					Debug.LogWarning("[DataCubes]DataCenter.QueueForBatchPost | BatchProcessor can't be null.");
				return;
			}

			if (revision == -1) {
				if(Debug.isDebugBuild)
					Debug.LogWarning("[DataCubes]DataCenter.QueueForBatchPost| Revision number is -1. This means initial Pull failed or was never called");
				return;
			}
			
			//All requests must be complete before addition to the processor batch
			batchProcessor.Add(requests);
		}

		/// <summary>
		/// Writes the whole KV, including the revision key. Requires a sync controller.
		/// </summary>
		public void SaveKVToFile (bool optimize=true) { 
			syncController.SyncToFile (kvFileName, kvCore.GetObject(), optimize);
		}
		
		public void LoadKVFromFile () {
			syncController.SyncFromFile<Dictionary<string, string>> (kvFileName, HandleOnSyncFromFileCompleted);
		}

		/// <summary>
		/// Upsert: Set fails only for a missing key, which is then added. A null or empty array
		/// changes nothing.
		/// </summary>
		public void UpdateKV (IOperationRequest[] requests) {
			if (kvCore == null) {
				if(Debug.isDebugBuild)
					Debug.LogWarning("[DataCubes]DataCenter.UpdateKV | kvCore can't be null.");
				return;
			}

			if (revision == -1) {
				if(Debug.isDebugBuild)
					Debug.LogWarning("[DataCubes]DataCenter.UpdateKV | Revision number is -1. This means initial Pull failed or was never called");
				return;
			}

			if (requests != null && requests.Length > 0) {
				for (int i = 0; i < requests.Length; i++) {
					IOperationRequest op = requests [i];
					string key = op.GetKey ();
					string value = op.GetValue ();
					
					if (!kvCore.Set (key, value)) {
						//If Set fails, add as new key-value pair
						kvCore.Add (key, value);
					}
				}
			}
		}		

		/// <summary>
		/// Return value based on a key
		/// </summary>
		/// <param name="key">Key.</param>
		public string GetValue (string key) {
			if (kvCore == null) {
				if(Debug.isDebugBuild)
					Debug.LogWarning("[DataCubes]DataCenter.GetValue | kvCore can't be null.");
				return null;
			}
			return kvCore.Get (key);
		}

		/// <summary>
		/// Gets the current version/revision number of the data associated with an account
		/// </summary>
		/// <returns>The revision.</returns>
		public int GetRevision () {
			return revision;
		}

		/// <summary>
		/// Gets the operation count.
		/// </summary>
		/// <returns>The operation count.</returns>
		public int GetOperationCount () {
			return batchProcessor.TotalCount;
		}
		
		/// <summary>
		/// Gets the registered modules.
		/// </summary>
		/// <returns>The registered modules.</returns>
		public IEnumerable<IDataModule> GetRegisteredModules () {
			return modulePool.Values;
		}
		
		/// <summary>
		/// dataTransfer is created in Initialize, so this needs Initialize first.
		/// </summary>
		public void Transfer (string fromId) {
			//This is to allow users to transfer their data into the game.
			dataTransfer.TriggerTransfer (fromId);	//Runs here because transferred data needs to trigger save and modulation

			//Some offline data might have been generated because of the transfer
			CheckTransferOffline ();
		}

		#endregion

		#region IKeyValueStorage Delegation

		public Scope GetKeyScope (string key) {
			return kvCore.GetKeyScope (key);
		}
		
		public IOperationRequest[] GetPendingOperations () {
			int operationCount = batchProcessor.TotalCount;
			return batchProcessor.GetNextBatch (operationCount, false);
		}

		public Dictionary<string, string> GetKVPairs () {
			return kvCore.GetKVPairs ();
		}

		#endregion

		#region Private Methods

		#region Event Handlers

		/// <summary>
		/// A non-empty file replaces the KV core; an empty or null result leaves an empty store.
		/// Only the non-empty case merges modules and reports success to OnInitComplete.
		/// </summary>
		private void HandleOnSyncFromFileCompleted (Dictionary<string, string> result) {
            bool haveLocalData = false;
			if(result != null && result.Count > 0) {
				kvCore.Dispose ();
				kvCore = new KeyValueStorage (result);
                haveLocalData = true;

				//From offline data, there might be some transfer
				CheckTransferOffline ();
				MergeAll ();
				//If the server response was taking too long, this can be faster
				BenchmarkTimeGatherer.TagTime("Deserialized Data From File", "Data Cubes Init (Cached)");
			} else {
				//Just In Case
				if(kvCore != null) {
					kvCore.Dispose();
				}
				kvCore = new KeyValueStorage ();
			}
            
			//Load the last known version of the data. This can be useful when
			//this SDK requires to operate offline
			if (!int.TryParse(GetValue(kvRevisionKey), out revision)) {
				if(Debug.isDebugBuild)
					Debug.LogWarning("DataCenter.HandleOnSyncFromFileCompleted | No revision cached");
				//Set the revision value to -1.
				//This means a Pull request
				//won't throw an error because "revision number" is still greater than or equal 0
				revision = -1;
			}

            // Whichever of this handler, the server handler or ProcessInit runs first raises
            // OnInitComplete; the others skip it.
            if (!HasInitialized && OnInitComplete != null) {
                //If there was a cached data set, then it was a success
                HasInitialized = true;
                OnInitComplete(haveLocalData);
                BenchmarkTimeGatherer.EndBatch("Data Cubes Init (Cached)");
            }
		}
		
		/// <summary>
		/// On success the server data is stored and written to file, online transfers run, and
		/// modules merge. On failure only failedPullAttempts grows; after five, Pull stops.
		/// </summary>
		private void HandleOnSyncFromServerCompleted (ISyncRequest result) {
			//There is a success
			if (result.Successful && !simulateServerFail) {
                //Deserialize response
				DataResponse serverResponse = DataResponse.Create(result.Result);
                //Save the data
                SaveDataToDataCore (serverResponse);
                BenchmarkTimeGatherer.TagTime("Deserialized & Saved", "Data Cubes Init");

				//Some online data might have generated offline data
				CheckTransferOnline ();
                BenchmarkTimeGatherer.TagTime("Data Transferred", "Data Cubes Init");


                MergeAll();
                BenchmarkTimeGatherer.TagTime("Modules Updated", "Data Cubes Init");

				//Make sure to reset failed attempts on success
				failedPullAttempts = 0;
				failedInitPullAttempts = 0;

			} else {
				failedPullAttempts++;
			}
			
			//Broadcast event on pull finish
			if(OnPullFinishEvent != null) {
				OnPullFinishEvent(result.Successful);
			}
			
			if (!HasInitialized && OnInitComplete != null) {
				//Already broadcasted the event because of the initial pull
				HasInitialized = true;
				OnInitComplete(result.Successful);
			}

            BenchmarkTimeGatherer.EndBatch("Data Cubes Init");

			//Should always unlock Pull regardless of success because default mergers should know what to do depending on the data modules
			pullOperationsLocked = false;
		}
		
		/// <summary>
		/// A failing push with no readable body counts toward the push limit, as does the default
		/// error. Stale revision and invalid operation do not. The batch stays queued on every
		/// failure path.
		/// </summary>
		private void HandleOnSyncToServerCompleted (ISyncRequest result) {
			DataResponse serverResponse = null;
			string responseString = result.Result;
			if(!string.IsNullOrEmpty (responseString)){
				serverResponse = DataResponse.Create(responseString);
			}else{
				Debug.LogWarning("[DataCubes]Error on Push");
			}
			if (!result.Successful || simulateServerFail) {
				if (serverResponse != null) {
					switch (serverResponse.error) {
					case ResponseError.StaleRevision:
						HandleStaleRevision (serverResponse);
						break;
					case ResponseError.InvalidOperation:
						HandleInvalidOperation (serverResponse);
						break;
					default:
						//All errors besides stale revisions
						HandleDefaultError (serverResponse);
						break;
					}
				} else {
					if(Debug.isDebugBuild)
						Debug.LogWarning("[DataCubes]Unable to handle error with push.");
					failedPushAttempts++;
				}
			} else {
				failedPushAttempts = 0;//Make sure to reset the failed attempts.
				//Pull all the requests used, so it doesn't internally queue up
				batchProcessor.RemoveLastBatch();
				if (serverResponse != null) {
					// With an empty response body the revision stays unchanged.
					revision = serverResponse.revision;
					UpdateKVCoreRevision(revision);
				}
				
			}
			
			//Broadcast event on push finish
			if(OnPushFinishEvent != null) {
				OnPushFinishEvent(result.Successful);
			}
			
			pushOperationsLocked = false;
		}

		/// <summary>
		/// Adopts the server data and revision, then merges. Operations still queued are sent again
		/// on the next Push against the new revision.
		/// </summary>
		private void HandleStaleRevision (DataResponse serverResponse) {
			Debug.LogWarning (string.Format ("[DataCubes]Error response on server push: {0}\nExpected Revision: {1}\nActual Revision: {2}", serverResponse.error.ToString(), serverResponse.revision, revision));
			SaveDataToDataCore(serverResponse);
			MergeAll ();
			// Queued operations whose key the server or the merge has given another value are not sent again.
			batchProcessor.RemoveWhere(op => op.GetValue() != GetValue(op.GetKey()));
			Debug.Log ("[DataCubes]<color=green>Stale Revision conflict resolved.</color>");
		}

		/// <summary>
		/// Only logs. The operations stay queued and no failure is counted.
		/// </summary>
		private void HandleInvalidOperation (DataResponse serverResponse) {
			foreach (KeyValuePair<string, string> kvp in serverResponse.operation) {
				Debug.LogWarning (string.Format ("[DataCubes]Error for operation {0}:{1}", kvp.Key, kvp.Value));
			}
		}

		private void HandleDefaultError (DataResponse serverResponse) {
			if(!string.IsNullOrEmpty(serverResponse.errorBody)) {
				Debug.LogWarning ("[DataCubes]Error on Reponse: " + serverResponse.errorBody);
			} else {
				Debug.LogWarning ("[DataCubes]Error on Reponse: " + serverResponse.error.ToString());
			}

			failedPushAttempts++;
		}

		#endregion

		#region DataCenterProcesses

		/// <summary>
		/// Returns whether the failed pull attempt threshold has been reached
		/// </summary>
		/// <returns><c>true</c>, if failed pull attempts reached limit, <c>false</c> otherwise.</returns>
		private bool FailedPullAttemptsReachedLimit () {
			return (failedPullAttempts >= maxFailedPullAttemptsAllowed);
		}

		/// <summary>
		/// Returns whether the failed push attempt threshold has been reached
		/// </summary>
		/// <returns><c>true</c>, if failed push attempts reached limit, <c>false</c> otherwise.</returns>
		private bool FailedPushAttemptsReachedLimit () {
			return (failedPushAttempts >= maxFailedPushAttemptsAllowed);
		}

		/// <summary>
		/// Returns whether the failed init pull attempt threshold has been reached
		/// </summary>
		/// <returns><c>true</c>, if failed init pull attempts reached limit, <c>false</c> otherwise.</returns>
		private bool FailedInitPullAttemptsReachedLimit () {
			return (failedInitPullAttempts >= maxFailedInitPullAttemptsAllowed);
		}
		
		/// <summary>
		/// Saves the data to data core.
		/// </summary>
		/// <param name="serverResponse">Server data array.</param>
		private void SaveDataToDataCore (DataResponse serverResponse) {
			// Server keys are upserted into the existing KV, and keys the response lacks are kept.
			// The revision is then stored and everything is written to file.
			if(kvCore == null) {
				Debug.LogWarning("[DataCubes]DataCenter.SaveDataToDataCore | kvCore can't be null");
				return;
			}

			kvCore.Deserialize(serverResponse.data);

			//with this KV, save this to a file
			revision = serverResponse.revision;
			UpdateKVCoreRevision(revision);
			
			SaveKVToFile ();	
		}

		/// <summary>
		/// Two operations at revision 7 give {"operations":[&lt;op1&gt;,&lt;op2&gt;],"revision":7}.
		/// </summary>
		private string BuildOperationsData (IOperationRequest[] opRequests) {
			StringBuilder opData = new StringBuilder ();
			opData.Append ("{\"operations\":[");
			
			for (int i = 0; i < opRequests.Length; i++) {
				opData.Append (opRequests[i].ToJSONObject ().print (false));
				if(i+1 < opRequests.Length) {
					opData.Append (",");   
				}else{
					opData.Append (string.Empty);
				}
			}
			
			opData.Append ("],\"revision\":");
			opData.Append (revision);
			opData.Append("}");   

			return opData.ToString();
		}
		
		private void MergeAll () {
            // For each module: merge, save the merged state, then report a successful load.
            foreach (KeyValuePair<string, IDataModule> entry in modulePool) {
				entry.Value.Merge();
				//After merging we have a data state, save to file
				entry.Value.Save ();
				entry.Value.OnLoadComplete(true);
			}
		}

		#region Private - Transfer Check

		private void CheckTransferOffline () {
			// Modules are saved and the event raised only when Transfer returns true.
			if  (dataTransfer.Transfer (SyncMode.OFFLINE)) {
				SaveAll ();	//The transfer number has changed. Needs to be cached into file.

				if(OnTransferOfflineFinishedEvent != null) {
					OnTransferOfflineFinishedEvent();
				}
			}
		}

		private void CheckTransferOnline () {
			dataTransfer.Transfer (SyncMode.ONLINE);
		}

		#endregion
		
		/// <summary>
		/// Stores the revision as a string under the revision key, so the next SaveKVToFile
		/// persists it.
		/// </summary>
		private void UpdateKVCoreRevision (int revisionNumber) {
			if (kvCore == null) {
				return;
			}
			
			string rNumberValue = revision.ToString();
			if (kvCore.Contains(kvRevisionKey)) {
				kvCore.Set(kvRevisionKey, rNumberValue);
			} else {
				kvCore.Add(kvRevisionKey, rNumberValue);
			}
		}

		#endregion

		#endregion

		#region Extra
		/// <summary>
		/// Debug builds only. Discards queued operations, queues an unset for every key currently
		/// in the KV, then pushes.
		/// </summary>
		public void Clear() {
			//NOTE: THIS CODE IS NOT FOR PROD
			if(!Debug.isDebugBuild){
				Debug.LogWarning("[DataCubes]DataCenter | Clear() shouldn't be called in non-debug build");
				return;
			}
			List<IOperationRequest> opRequests = new List<IOperationRequest>();
			IEnumerable<string> keyList = kvCore.GetKeys();
			foreach(string key in keyList) {
				opRequests.Add(new UnsetOperationRequest(key));
			}
			batchProcessor.RemoveAll();
			batchProcessor.Add(opRequests.ToArray());
			Push();
		}
		#endregion
    }
}
