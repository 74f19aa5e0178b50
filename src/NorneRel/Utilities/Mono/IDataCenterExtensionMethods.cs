using NorneRel.Data;

namespace NorneRel.Utilities.Mono
{
	/// <summary>
	/// Setting up a data center, one call after another: WithSyncController(controller).WithMonoEngine(engine).
	/// </summary>
	public interface IDataCenterExtensionMethods
	{
		IDataCenterExtensionMethods WithSyncController(ISyncController value);
		IDataCenterExtensionMethods WithMonoEngine(MonoUtility value);
	}
}
