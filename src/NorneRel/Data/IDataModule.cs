namespace NorneRel.Data
{
	public interface IDataModule
	{
		string GetID();
		string GetLocalPath();
		SyncMode GetSyncMode();

		void Save();
		void Load();
		void LoadFromFile();
		void LoadFromKV();
		string Serialize();
		void Deserialize(string rawData);
		void GenerateDefaultData();
		void Merge();
		void MergeTransfer();
		void MergeTransfer(string localRawData, string remoteRawData);
		IOperationRequest[] GenerateOperations();

		void OnSaveComplete(bool success);
		void OnLoadComplete(bool success);
	}
}
