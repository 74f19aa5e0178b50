using System;
using NorneRel.Account;
using UnityEngine;

namespace NorneRel.Data
{
	/// <summary>
	/// The constructor calls the virtual GetID() and registers and loads before a subclass
	/// constructor body runs. GetID overrides must not rely on fields set there.
	/// </summary>
	public class DataModuleAbstract<T> : IDataModule where T : new()
    {
        protected bool forceDefaultDataMergerForOnlineTransfers = false;        //!<If we just went online, shall we use default merger or the online transfer merger?
        private IDataCenter dataCenter;
		protected DataModelAbstract<T> dataModel;
		protected IDataMerger<T> dataMerger;
		protected IDataMerger<T> transferMerger;
		protected SyncMode syncMode;
		private DataOperations<T> operations;
		protected ConvertToObject<T> convertToObject;
		protected bool runMergerLogicForSameAccounts = true;
        public T Data {
			get {
				return dataModel.Data;
			}
			set {
				dataModel.Data = value;
			}
		}

		public DataModuleAbstract (IDataCenter dataCenter, DataModelAbstract<T> dataModel,
		                    IDataMerger<T> dataMerger, SyncMode syncmode, IDataMerger<T> transferMerger = null) {
			
			this.dataCenter = dataCenter;
			this.dataModel = dataModel;
			this.dataMerger = dataMerger ?? new DefaultMerger<T>();
			// Without its own transfer merger, transfers use the normal merger, which defaults to
			// DefaultMerger.
			this.transferMerger = transferMerger ?? this.dataMerger;
			this.syncMode = syncmode;
			
			convertToObject = new ConvertToObject<T>(GetID());
			operations = new DataOperations<T>(dataCenter, GetID());
            
			// With a duplicate ID the module is not registered but is still subscribed and still
			// loads.
			dataCenter.Register(this);
            dataCenter.OnInitComplete += HandleDataCenterOnInitComplete;
			Load ();
		}
		
		#region EXTERNAL FUNCTIONS
		/// <summary>
		/// Track the Operations anytime Save() is called.
		/// </summary>
		public void Save () {
			dataCenter.Save (this);
		}
		
		/// <summary>
		/// Track the Operations anytime Load() is called.
		/// </summary>
		public void Load () {
			dataCenter.Load (this);
		}
		
		/// <summary>
		/// A null conversion result means nothing is stored, so default data is generated.
		/// </summary>
		public void LoadFromKV () {
			T obj = convertToObject.ConvertTo(dataCenter.GetValue);
			
			if(obj == null) {
				GenerateDefaultData ();
			}else{
				this.Data = obj;
			}
		}
		/// <summary>
		/// Takes the data from other key-values, such as those of the account a transfer comes from.
		/// </summary>
		public void LoadFromKV (Func<string, string> getValue) {
			T obj = convertToObject.ConvertTo(getValue);
			if(obj == null) {
				GenerateDefaultData ();
			}else{
				this.Data = obj;
			}
		}
		/// <summary>
		/// Mode is switched to OFFLINE only for the load request and restored to BOTH before the
		/// save. If Load throws, it stays OFFLINE.
		/// </summary>
		public void LoadFromFile () {
            if (syncMode == SyncMode.BOTH) {
				syncMode = SyncMode.OFFLINE;
				Load ();
				syncMode = SyncMode.BOTH;
				//Just after the merges, save
				Save ();
			}
		}	

		public void Deserialize (string rawData) {
			dataModel.Deserialize (rawData);
		}

		public string Serialize () {
			return dataModel.Serialize ();
		}

		public void GenerateDefaultData () {
			dataModel.GenerateDefaultData ();
		}

		public void Merge () {
			// Values in the data center's KV act as the remote side; the model's current data is
			// local.
			T localVar = convertToObject.ConvertTo (dataCenter.GetValue);
			T mergedData = dataMerger.Merge(dataModel.Data, localVar);
			if(mergedData == null) {
				//If the merged data is null,
				//that means the dataMerger expects no local or remotely saved values
				dataModel.GenerateDefaultData ();
			} else {
				//Mergin
				dataModel.Data = mergedData;
			}
		}

		/// <summary>
		/// dataModel serves as a scratch deserializer: Data is overwritten twice before the merged
		/// result is assigned. Empty strings produce default data.
		/// </summary>
		public void MergeTransfer (string localRawData, string remoteRawData) {
			//Merge local and remote data for transfer
			//Deserialize whatever we pass in
			dataModel.Deserialize (localRawData);
			T localT = dataModel.Data;
			
			dataModel.Deserialize (remoteRawData);
			T remoteT = dataModel.Data;
			
			this.Data = transferMerger.Merge (localT, remoteT);
            OnLoadComplete(true);
		}
		
		/// <summary>
		/// This should be called at same time user transfer their stuff into current game
		/// </summary>
		public void MergeTransfer () {
            if (GetSyncMode() == SyncMode.OFFLINE) {
				return;
			}
			
			//Merge local and remote data for transfer
			// local (original) -> remote (incoming)
            T localT = convertToObject.ConvertTo(dataCenter.GetValue);
            T finalT = default(T);
			
            if (forceDefaultDataMergerForOnlineTransfers && HasMergedOnline())
            {
                finalT = dataMerger.Merge(dataModel.Data, localT);
            }
            else {
                SetMergedOnline();
                finalT = transferMerger.Merge(dataModel.Data, localT);
            }
			
			if (finalT == null) {
				dataModel.GenerateDefaultData();
			} else {
				dataModel.Data = finalT;
			}
			OnLoadComplete(true);
            OnMergeComplete();
        }

		/// <summary>
		/// Every subclass must override this; it keys registration, the local file name and the KV
		/// conversion.
		/// </summary>
		public virtual string GetID () {
			throw new System.NotImplementedException ("You might be missing a GetID() override");
		}

		/// <summary>
		/// An ID of "inventory" gives "inventory.json".
		/// </summary>
		public virtual string GetLocalPath () {
			return GetID () + ".json";
		}
		
		public virtual SyncMode GetSyncMode () {
			return syncMode;
		}
		
		#region DataOperations related
		public IOperationRequest[] GenerateOperations () {
			return operations.GenerateOperations (this.Data);
		}
		#endregion


        #region Default Implementation
        /// <summary>
        /// Default dummy implementation
        /// </summary>
        /// <param name="success"></param>
        public virtual void OnSaveComplete(bool success) {

        }

        /// <summary>
        /// Default dummy implementation
        /// </summary>
        /// <param name="success"></param>
        public virtual void OnLoadComplete(bool success) {

        }

        /// <summary>
        /// Default dummy implementation
        /// </summary>
        public virtual void OnMergeComplete() {

        }

        /// <summary>
        /// Default dummy implementation
        /// </summary>
        public virtual void HandleDataCenterOnInitComplete(bool success)
        {

        }
        #endregion
		#endregion
		
		#region INTERNAL
		protected virtual bool HasMergedOnline () {
            IAccountManager acctManager = Services.GetService<IAccountManager>();
            string accountId = acctManager == null ? string.Empty : acctManager.AccountId;
			// Account "a1" and ID "inv" give "a1/inv/has-merged-online". With no account manager
			// the key starts with "/".
			return PlayerPrefs.GetString (accountId + "/" + this.GetID () + "/has-merged-online", "no").Equals ("yes");
		}
		
		/// <summary>
		/// Recorded only for OnlineSocial logins, so other logins keep using transferMerger.
		/// </summary>
		protected virtual void SetMergedOnline () {
            IAccountManager acctManager = Services.GetService<IAccountManager>();
            if (acctManager != null &&
                acctManager.LogStatus == LoginType.OnlineSocial) {
				string prefsKey = acctManager.AccountId + "/" + this.GetID () + "/has-merged-online";
				PlayerPrefs.SetString (prefsKey, "yes");
			}
		}
		#endregion
	}
}
