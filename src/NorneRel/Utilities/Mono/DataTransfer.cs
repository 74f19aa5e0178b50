using System.Collections.Generic;
using NorneRel.Data;

namespace NorneRel.Utilities.Mono
{
	/// <summary>
	/// Carries a player's data from another account (a guest's, say) into the data center's account:
	/// file-kept modules take that account's files at once; key-value modules take that account's
	/// saved key-values and merge them with the account's data at the next successful pull.
	/// </summary>
	public class DataTransfer
	{
		// where a data center keeps its account's key-values (DataCenter's kvFileName)
		private const string KV_FILE = "kv-data.json";

		private IDataCenter dataCenter;
		private string fromAccountId;
		private bool onlineTransferPending;
		private Dictionary<string, string> fromValues;

		public DataTransfer(IDataCenter dataCenter)
		{
			this.dataCenter = dataCenter;
		}

		public void TriggerTransfer(string fromId)
		{
			fromAccountId = fromId;
			onlineTransferPending = true;
			new SyncController(new DataStorage(fromId), null).SyncFromFile<Dictionary<string, string>>(KV_FILE, delegate(Dictionary<string, string> values)
			{
				fromValues = values;
			});
		}

		/// <summary>
		/// Runs the pending transfer of one side (OFFLINE: files, ONLINE: key-value data).
		/// True when some module took transferred data.
		/// </summary>
		public bool Transfer(SyncMode mode)
		{
			if (mode == SyncMode.OFFLINE)
			{
				return TransferFiles();
			}
			if (mode == SyncMode.ONLINE)
			{
				return TransferKeyValues();
			}
			return false;
		}

		private bool TransferFiles()
		{
			if (string.IsNullOrEmpty(fromAccountId))
			{
				return false;
			}

			DataStorage fromStorage = new DataStorage(fromAccountId);
			bool transferred = false;
			foreach (IDataModule module in dataCenter.GetRegisteredModules())
			{
				if (module.GetSyncMode() == SyncMode.ONLINE)
				{
					continue;
				}
				string fromData = fromStorage.LoadData(module.GetLocalPath());
				if (!string.IsNullOrEmpty(fromData))
				{
					// The data brought in is the local side, the account's own the remote side.
					module.MergeTransfer(fromData, module.Serialize());
					transferred = true;
				}
			}
			fromAccountId = null;
			return transferred;
		}

		private bool TransferKeyValues()
		{
			if (!onlineTransferPending || dataCenter.GetRevision() == -1)
			{
				return false;
			}

			foreach (IDataModule module in dataCenter.GetRegisteredModules())
			{
				// The data brought in is the local side, the account's pulled key-values the remote side.
				if (fromValues != null && module.GetSyncMode() != SyncMode.OFFLINE)
				{
					module.LoadFromKV(delegate(string key)
					{
						string value;
						return fromValues.TryGetValue(key, out value) ? value : null;
					});
				}
				module.MergeTransfer();
			}
			onlineTransferPending = false;
			fromValues = null;
			return true;
		}
	}
}
