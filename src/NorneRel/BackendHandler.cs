using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;


namespace NorneRel
{
	public class BackendHandler : IBackendHandler
	{
		///<summary>
		///Raised when a request start's being processed.
		///</summary>
		public event RequestNotification RequestStarted;

		///<summary>
		///Raised when a request stops being processed.
		///</summary>
		public event RequestNotification RequestStopped;

        ///<summary>
        /// Raised by backend (on 401 status)
        ///</summary>
        public event Action OnUnauthorizedRequest;

        private MonoBehaviour engine;
		private string userId;
        private string userItemId;
        private string accessToken;
        private string gameId;
        private string gameToken;
        private string gameVersion;
		private string gameKey;
		private string gamePlatform;
		private float timeout;

        ///Flag used for testing request which will make request to backend unaccessible
        private bool simulateFailure = false;
        public bool SimulateFailure { get { return simulateFailure; } set { simulateFailure = value; } }

        /// <summary>
        /// Must run before any request. engine runs the request coroutines, and timeout is in
        /// seconds of frame time, defaulting to 20.
        /// </summary>
        public void Init( MonoBehaviour engine, string gameId, string gameToken, string gameVersion, string userId=null,  string userItemId=null, string accessToken=null, float timeout=20)
        {
			this.userId = userId;
			this.userItemId = userItemId;
            this.accessToken = accessToken;
            this.engine = engine;
			this.timeout = timeout;
			// gameId is stored lower case, so "MyGame" is sent in X-Game-Id as "mygame".
			this.gameId = gameId.ToLower();//LTBUG-1379 force lower
			this.gameToken = gameToken;
			this.gameVersion = gameVersion;
        }

		public void SetGameKey(string gameKey)
		{
			this.gameKey = gameKey;
		}

		public void SetGamePlatform(string gamePlatform)
		{
			this.gamePlatform = gamePlatform;
		}

        /// <summary>
        /// Handles backend requests.
        /// </summary>
        /// <param name="url">The url of the back end service you wish to connect with. This needs to be the end of the URL since the service will use NorneRel config to reference the online / local servers</param>
        /// <param name="callback">The callback delegate that will be informed when the request results are back</param>
		public void MakeBackendRequest(string url, BackendCallback callback)
        {
            // Every overload runs SendBackendRequest as a coroutine on engine, so callbacks run on
            // the main thread in a later frame.
            engine.StartCoroutine(SendBackendRequest(url, callback, null, IWWW2_HttpMethod.AUTO, null));
        }

		public void MakeBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO)
        {
            engine.StartCoroutine(SendBackendRequest(url, callback, body, httpMethod, null));
        }

		public void MakeBackendRequest(string url, BackendCallback callback, IJsonSerializable body, IWWW2_HttpMethod httpMethod = IWWW2_HttpMethod.AUTO, Hashtable customHeaders = null)
        {
			// A null body sends no payload and, below, no Content-Type.
			engine.StartCoroutine(SendBackendRequest(url, callback, body!=null? body.ToJson():null, httpMethod, customHeaders));
        }

        /// <summary>
        /// Checks if the device has internet connectivity by trying to download from www.google.com
        /// </summary>
        /// <returns></returns>
        public bool HasInternetConnectivity()
        {
            // Blocks the calling thread until the page opens or the 2.5 second timeout set in
            // WebClientInternetCheck passes. Any exception, including no network, gives false.
            try
            {
                using (var client = new WebClientInternetCheck())
                using (client.OpenRead("http://www.google.com")) { return true; }
            }
            catch
            {
                return false;
            }
        }

        public void ClearRegisteredCallbacks()
        {
            // Removes every re-login subscriber at once. RequestStarted and RequestStopped keep
            // theirs.
            OnUnauthorizedRequest = null;
        }


		/// <summary>
		/// Makes a call to your backend server and gets notifications when that call has started and stopped
		/// The callback will provide you with the response
		/// </summary>
		/// <param name="url">The server's url. Needs to end at the appropriate API, since the service will determine whether to use the online or local domain</param>
		/// <param name="callback">Callback that will provide the request response details</param>
		private IEnumerator SendBackendRequest(string url, BackendCallback callback, string body, IWWW2_HttpMethod httpMethod, Hashtable customHeaders=null)
		{
			if(this.simulateFailure)
			{
				// Rewrites every ".com" in the url so the host no longer resolves, which exercises
				// the failure path without a real outage.
				url = url.Replace( ".com", "pooblimau.com");
			}

			float timeElapsed = 0;

            IWWW2 www = null;
            BackendResult serviceResults = new BackendResult();
			try
			{

                // An empty body is treated like null, so no payload and no Content-Type are sent.
                byte[] payload = (!String.IsNullOrEmpty(body))?Encoding.UTF8.GetBytes(body):null;
                www = createWWW2(url, payload, httpMethod, customHeaders);
			}catch(FormatException e)
			{
				serviceResults.Success = false;
				serviceResults.Body = e.Message;
				Debug.LogException(e);
				if(callback != null) callback(serviceResults);
				// Only FormatException is caught here. The callback gets Success false with the
				// message and no status code.
				yield break;
			}

			if(Debug.isDebugBuild)
			{
				string debugString = string.Empty;
				debugString += "url " + www.Url + " ";
				foreach(KeyValuePair<string, string> header in www.Headers)
				{
					// These headers are masked so tokens stay out of debug logs. The body is still
					// logged as it is.
					string headerValue = (header.Key == "Authorization" || header.Key == "X-Game-Token" || header.Key == "X-Game-Key") ? "***" : header.Value;
					debugString += header.Key + ":" + headerValue + " ";
				}
                debugString += "body: " + body;
                Debug.Log(debugString);
			}

			if(RequestStarted!=null)
			{
				RequestStarted(www.Url, www.HTTPMethod);
			}
            www.Execute(null);
            // Elapsed time adds Time.deltaTime, which scales with Time.timeScale. With timeScale
            // at 0 this loop never times out.
            while (!www.IsDone && timeElapsed < timeout)
            {
                timeElapsed += Time.deltaTime;
                yield return null;
            }
			
			if(www.IsDone)
			{
                serviceResults.StatusCode = www.StatusCode;
                // Success needs no error, a non-empty body and status 200 or 201. A 204, or a 200
                // with an empty body, is reported as a failure.
                if (string.IsNullOrEmpty(www.Error) && !string.IsNullOrEmpty(www.Text) &&
                    ((serviceResults.StatusCode == HttpStatusCode.OK) || (serviceResults.StatusCode == HttpStatusCode.Created)))
                {
                    serviceResults.Success = true;
                    serviceResults.Body = www.Text;
                }
                else
                {
                    // On a 401, OnUnauthorizedRequest fires before the caller's callback runs.
                    if (isReloginNeeded(www))
                    {
                        Debug.LogWarning("[BackendHandler]Relogin needed");
                        if (OnUnauthorizedRequest != null) OnUnauthorizedRequest();
                    }

                    serviceResults.Success = false;
                    //We can get an informational error message.
                    serviceResults.Body = (string.IsNullOrEmpty(www.Text)) ? www.Error : www.Text;
                    Debug.LogWarning("[BackendHandler]Failed to load " + url + " ERROR:" + www.Error + " BODY:" + www.Text + " HTTPMethod: " + www.HTTPMethod);
                }
			}
			else
			{
				// The result carries status 408 and no body.
				serviceResults.StatusCode = HttpStatusCode.RequestTimeout;
				serviceResults.Success = false;
			}

			// RequestStopped fires for every request that RequestStarted announced: success,
			// failure and timeout alike.
			if(RequestStopped!=null)
			{
				RequestStopped(www.Url, www.HTTPMethod);
			}

			if(callback!=null) callback(serviceResults);
		}


		public virtual IWWW2 createWWW2(String url, byte[] payload, IWWW2_HttpMethod httpMethod, Hashtable customHeaders=null)
        {
            // Any "{0}" in the url becomes the user id before the headers are built.
            url = addUserIdToUrl(url);
            Hashtable headers = new Hashtable();

            if (!String.IsNullOrEmpty(gameId)) headers.Add("X-Game-Id", gameId);
            if (!String.IsNullOrEmpty(gameToken)) headers.Add("X-Game-Token", gameToken);
            if (!String.IsNullOrEmpty(gameVersion)) headers.Add("X-Game-Version", gameVersion);
            if (!String.IsNullOrEmpty(gameKey)) headers.Add("X-Game-Key", gameKey);
			if (!String.IsNullOrEmpty(gamePlatform)) headers.Add("X-Game-Store", gamePlatform);
            if (customHeaders != null)
            {
                foreach(DictionaryEntry entry in customHeaders)
                {
                    // Custom headers are added after the game headers. A key already added above
                    // makes Hashtable.Add throw.
                    headers.Add(entry.Key.ToString(), entry.Value.ToString());
                }
            }

            // Added after the custom headers, so a custom X-Game-Platform throws instead of
            // overriding this one.
            headers.Add("X-Game-Platform", "google_play");

            String contentType = null;
            if (payload != null) contentType = "application/json";
            
			if (!String.IsNullOrEmpty(accessToken))
			{
				// Sent as "token " followed by the access token. When no access token was given,
				// no Authorization header is sent.
				String autheader = "token " + accessToken;
				headers.Add("Authorization", autheader);
			}

            return new WWWData(url, payload, headers, httpMethod, contentType);
        }

        public string GetUserID()
        {
            return userId;
        }

		public string GetUserItemID()
		{
			return userItemId;
		}

        //Returns true if relogin is needed
        private bool isReloginNeeded(IWWW2 www)
        {
            // A request that did not finish never triggers re-login.
            if (!www.IsDone) return false;

            //Backend return status 401 in case invalid token, server error or somewhere go wrong.
            //We don't know what exactly when's happen but we can assume that in this situation we need to relogin.
            return www.StatusCode == HttpStatusCode.Unauthorized;
        }

        ///Helper to inject user id when we perform backend requests which requires user id in url to get proper instance.
        //Url param should contains {0} at the end of URL to have right user id formation
        //such as: .../v1/users/{0}
        //Otherwise we can add additional string. For example: .../v1/users/{0}/team
        //then proper user id will bee injected to url
        private string addUserIdToUrl(string url)
        {
            if (url.Contains("{0}"))
            {
                // Every "{0}" is replaced. For example, ".../v1/users/{0}/team" with user id 42
                // becomes ".../v1/users/42/team".
                url = url.Replace("{0}", userId);
            }
            return url;
        }

		public class WebClientInternetCheck : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                var result = base.GetWebRequest(address);
                result.Timeout = 2500; // milliseconds            
                return result;
            }
        }
	}
}
