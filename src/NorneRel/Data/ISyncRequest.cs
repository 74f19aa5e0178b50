/*
 * One sync, run by Sync and then read for its success and result text.
 */
namespace NorneRel.Data
{
	public interface ISyncRequest
	{
		bool Successful { get; }
		string Result { get; }

		void Sync();
	}
}
