/*
 * Makes backend requests, each answered through a BackendCallback, and gives the current user's
 * id.
 */
namespace NorneRel
{
	public interface IBackendHandler
	{
		void MakeBackendRequest(string url, BackendCallback callback);
		void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO);
		void ClearRegisteredCallbacks();
		string GetUserID();
	}
}
