/*
 * Moves module data between the data center, files and the server; its events report each request
 * synced to or from the server.
 */
using System;

namespace NorneRel.Data
{
	public interface ISyncController : IDisposable
	{
		event Action<ISyncRequest> SyncedToServer;
		event Action<ISyncRequest> SyncedFromServer;

		void SetDataCenterReference(IDataCenter dataCenter);
		void MakeSaveRequest(IDataModule module);
		void MakeLoadRequest(IDataModule module);
		void SyncFromServer();
		void SyncToServer(string operations);
		/// <summary>
		/// Reads the file as T and hands the result to onSyncComplete.
		/// </summary>
		void SyncFromFile<T>(string fileName, Action<T> onSyncComplete);
		void SyncToFile(string fileName, object dataObject, bool optimizedSync = true);
	}
}
