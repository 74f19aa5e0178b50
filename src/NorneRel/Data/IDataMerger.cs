/*
 * Combines a local and a remote copy of the same data into one.
 */
namespace NorneRel.Data
{
	public interface IDataMerger<T>
	{
		T Merge(T localData, T remoteData);
	}
}
