using System.Collections;

namespace NorneRel
{
	public interface IBackendHandler
	{
		void MakeBackendRequest(string url, BackendCallback callback);
		void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO);
		void MakeBackendRequest(string url, BackendCallback callback, IJsonSerializable body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO, Hashtable customHeaders = null);
		void ClearRegisteredCallbacks();
		string GetUserID();
	}
}
