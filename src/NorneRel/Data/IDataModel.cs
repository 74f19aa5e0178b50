namespace NorneRel.Data
{
	public interface IDataModel
	{
		string Serialize();
		void Deserialize(string dataString);
		void GenerateDefaultData();
	}
}
