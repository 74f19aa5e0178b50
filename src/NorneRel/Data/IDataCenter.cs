/*
 * Modules register under an id and are saved and loaded through the data center; key-value
 * operations are queued for a batch post or applied, alongside a revision number; events report
 * init, pull and push outcomes as a bool.
 */
using System;
using System.Collections.Generic;

namespace NorneRel.Data
{
	public interface IDataCenter
	{
		event Action<bool> OnInitComplete;
		event Action<bool> OnPullFinishEvent;
		event Action<bool> OnPushFinishEvent;

		void Register(IDataModule module);
		IDataModule GetDataModule(string moduleID);
		IEnumerable<IDataModule> GetRegisteredModules();
		void Save(IDataModule module);
		void Load(IDataModule module);
		string GetValue(string key);
		Scope GetKeyScope(string key);
		int GetRevision();
		void QueueForBatchPost(IOperationRequest[] requests);
		void UpdateKV(IOperationRequest[] requests);
	}
}
