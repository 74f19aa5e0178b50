namespace NorneRel.Data
{
	/// <summary>
	/// Where a module keeps its data: a local file, the data server's key-value store, or both.
	/// </summary>
	public enum SyncMode
	{
		OFFLINE,
		ONLINE,
		BOTH
	}
}
