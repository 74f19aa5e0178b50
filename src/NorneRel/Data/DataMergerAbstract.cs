namespace NorneRel.Data
{
	/// <summary>
	/// Base merger. Prefers remote data unless it is missing.
	/// </summary>
	public abstract class DataMergerAbstract<T> : IDataMerger<T> where T : new()
	{
		protected DataMergerAbstract () {}
		
		public T Merge (T localData, T remoteData) {
			return ProcessMerge (localData, remoteData);
		}
		
		#region DataMergerAbstract Methods
		/// <summary>
		/// Remote wins whenever it is not null. Local is used only when remote is null.
		/// </summary>
		protected virtual T ProcessMerge (T localValue, T remoteValue) {
			if(remoteValue == null) {
				//If the remote data is null, that means that we should keep our current data.
				return localValue;
			}
			
			return remoteValue;
		}
		#endregion
	}
}
