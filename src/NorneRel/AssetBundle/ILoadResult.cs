namespace NorneRel.AssetBundle
{
	/// <summary>
	/// Outcome of an asset bundle operation; ErrorMessage may be set even on success.
	/// </summary>
	public interface ILoadResult
	{
		bool IsSuccess { get; }
		string ErrorMessage { get; }
	}
}
