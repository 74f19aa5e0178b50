/*
 * One named block of saved data with its own file path and SyncMode; it serializes to a string,
 * loads from file or the key-value store, merges copies and turns its changes into operation
 * requests.
 */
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
		void LoadFromKV(System.Func<string, string> getValue);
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
