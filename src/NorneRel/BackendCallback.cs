/*
 * Receives a backend request's result as a BackendResult.
 */
namespace NorneRel
{
	public delegate void BackendCallback(BackendResult result);
}
