using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace NorneRel
{
	/// <summary>
	/// One HTTP request with the backend's headers. It runs off the main thread; the owner polls IsDone
	/// each frame and reads the result on its own thread.
	/// </summary>
	public class WWWData : IWWW2
	{
		private static readonly HttpClient client = new HttpClient();

		private byte[] payload;
		private string contentType;
		private Action<IWWW2> onDone;
		private volatile bool isDone;

		public WWWData(string url, byte[] payload, Hashtable headers, IWWW2_HttpMethod httpMethod, string contentType)
		{
			Url = url;
			this.payload = payload;
			this.contentType = contentType;

			Headers = new Dictionary<string, string>();
			foreach (DictionaryEntry entry in headers)
			{
				Headers.Add(entry.Key.ToString(), entry.Value.ToString());
			}

			if (httpMethod == IWWW2_HttpMethod.AUTO)
			{
				HTTPMethod = payload != null ? "POST" : "GET";
			}
			else
			{
				HTTPMethod = httpMethod.ToString();
			}
		}

		public string Url { get; private set; }
		public Dictionary<string, string> Headers { get; private set; }
		public string HTTPMethod { get; private set; }
		public HttpStatusCode StatusCode { get; private set; }
		public string Error { get; private set; }
		public string Text { get; private set; }

		public bool IsDone
		{
			get { return isDone; }
		}

		/// <summary>
		/// Starts the request. onDone, when given, runs on the worker thread that ends it.
		/// </summary>
		public void Execute(Action<IWWW2> onDone)
		{
			this.onDone = onDone;
			Task.Run(new Func<Task>(Send));
		}

		private async Task Send()
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(HTTPMethod), Url);
				if (payload != null)
				{
					request.Content = new ByteArrayContent(payload);
					if (contentType != null)
					{
						request.Content.Headers.ContentType = new MediaTypeHeaderValue(contentType);
					}
				}
				foreach (KeyValuePair<string, string> header in Headers)
				{
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}

				HttpResponseMessage response = await client.SendAsync(request);
				StatusCode = response.StatusCode;
				Text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
				{
					// As Unity's WWW reports it: the status line, with the body still in Text.
					Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				Error = e.Message;
			}

			isDone = true;
			if (onDone != null)
			{
				onDone(this);
			}
		}
	}
}
