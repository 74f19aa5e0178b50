using NorneRel.Data;

namespace NorneRel.Utilities.Mono
{
	/// <summary>
	/// Setting up a data center, one call after another:
	/// Initialize().WithSyncController(controller).WithMonoEngine(engine).ProcessInit().
	/// </summary>
	public interface IDataCenterExtensionMethods
	{
		IDataCenterExtensionMethods Initialize();
		IDataCenterExtensionMethods WithSyncController(ISyncController value);
		IDataCenterExtensionMethods WithMonoEngine(MonoUtility value);
		void ProcessInit(bool runOnlineInitProcess = true);
	}
}
