/*
 * Fetches user data from the backend with a GET to URL, sending Data (empty unless set in the
 * builder), and finishes later in HandleOnBackendRequestCompleted. That handler copies the success
 * flag and body, records a benchmark time tag, logs the body in the editor and the status code on
 * failure, then calls OnComplete.
 */
using UnityEngine;

namespace NorneRel.Data
{
    public class SyncFromServerRequest : SyncRequest<SyncFromServerRequest>
    {
        public SyncFromServerRequest() : base() { }

        public override void Sync()
        {
            BackendHandlerRef.MakeBackendRequest(URL, HandleOnBackendRequestCompleted, Data, IWWW2_HttpMethod.GET);
        }

        /// <summary>
        /// Handles the on backend request completed.
        /// </summary>
        /// <param name="result">The backend result.</param>
        private void HandleOnBackendRequestCompleted(BackendResult result)
        {
            Successful = result.Success;
            // Result holds the response body whether or not the request succeeded.
            Result = result.Body;

            BenchmarkTimeGatherer.TagTime("Data Retrieved", "Data Cubes Init");

            if (Application.isEditor)
            {
                Debug.Log("SYNC FROM SERVER RESULT: " + Result);
            }

            if (!Successful)
            {
                Debug.LogWarning("[DataCubesSync]Sync From Server Failed. Status Code: " + result.StatusCode);
            }
            
            if(OnComplete != null)
            {
                OnComplete(this);
            }
        }      
    }
}
