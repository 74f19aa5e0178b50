/*
 * Sends Data as the body of a PUT to URL through the backend handler. The completion handler
 * copies the success flag and response body, logs the status code on failure, then calls
 * OnComplete.
 */
using UnityEngine;

namespace NorneRel.Data
{
    public class SyncToServerRequest : SyncRequest<SyncToServerRequest>
    {
        public SyncToServerRequest() : base() { }

        public override void Sync()
        {
            BackendHandlerRef.MakeBackendRequest(URL, HandleOnBackendRequestCompleted, Data, IWWW2_HttpMethod.PUT);
        }

        private void HandleOnBackendRequestCompleted(BackendResult result)
        {
            Successful = result.Success;
            Result = result.Body;

            if (!Successful)
            {
                Debug.LogWarning("[DataCubesSync]Sync To Server Failed. Status Code: " + result.StatusCode);
            }

            if (OnComplete != null)
            {
                OnComplete(this);
            }
        }
    }
}
