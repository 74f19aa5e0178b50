// Stand-in for UnityEngine.WWW: a real HTTP request (HttpClient) or file read, done in the background.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = NewClient();
		static readonly object sync = new object();
		static int pending;

		readonly string m_url;
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool m_isDone;
		readonly int startFrame = Engine.frame;
		readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		byte[] m_bytes = new byte[0];
		string m_error;
		Dictionary<string, string> m_responseHeaders = new Dictionary<string, string>();
		bool cache;
		Hash128 cacheHash;
		AssetBundle m_assetBundle;
		Texture2D m_texture;

		public WWW(string url)
		{
			m_url = url;
			Begin();
		}

		void Begin()
		{
			lock (sync)
				pending++;
			Task.Run(delegate { Fetch(); });
		}

		static HttpClient NewClient()
		{
			HttpClientHandler handler = new HttpClientHandler();
			handler.UseProxy = false;
			return new HttpClient(handler);
		}

		// a frame lasts up to 1/60 s of real time while requests are in flight, so they finish within a game-time wait
		internal static void Pace()
		{
			lock (sync)
			{
				if (pending > 0)
					Monitor.Wait(sync, 16);
			}
		}

		WWW(string url, Hash128 hash)
		{
			m_url = url;
			byte[] cached = Caching.Load(url, hash);
			if (cached != null)
			{
				m_bytes = cached;
				m_isDone = true;
				return;
			}
			cache = true;
			cacheHash = hash;
			Begin();
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash)
		{
			return new WWW(url, hash);
		}

		public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc)
		{
			// The crc is ignored here, while Unity checks a downloaded bundle against a nonzero
			// crc.
			return new WWW(url, hash);
		}

		// as in Unity, a request made in this frame is not done before a later one (or, for a caller that
		// spins on isDone, a few milliseconds later)
		bool Done
		{
			get { return m_isDone && (Engine.frame != startFrame || clock.ElapsedMilliseconds > 20); }
		}

		public bool isDone
		{
			get { return Done; }
		}

		public override bool keepWaiting
		{
			get { return !Done; }
		}

		public float progress
		{
			// Only 0 or 1 here, where Unity reports partial progress while a download runs.
			get { return Done ? 1f : 0f; }
		}

		public string error
		{
			get { return m_isDone ? m_error : null; }
		}

		public Dictionary<string, string> responseHeaders
		{
			get { return m_isDone ? m_responseHeaders : new Dictionary<string, string>(); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (m_assetBundle == null && m_isDone && m_error == null)
					m_assetBundle = AssetBundle.LoadFromMemory(m_bytes);
				return m_assetBundle;
			}
		}

		// the image's size read from its PNG or JPEG header; anything else gives Unity's 8x8 error image
		public Texture2D texture
		{
			get
			{
				if (m_texture == null && m_isDone && m_error == null && m_bytes.Length > 0)
				{
					int width = 8;
					int height = 8;
					byte[] b = m_bytes;
					if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P')
					{
						width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
						height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
					}
					else if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
					{
						for (int i = 2; i + 8 < b.Length; )
						{
							if (b[i] != 0xFF)
								break;
							int marker = b[i + 1];
							if (marker >= 0xC0 && marker <= 0xC3)
							{
								height = (b[i + 5] << 8) | b[i + 6];
								width = (b[i + 7] << 8) | b[i + 8];
								break;
							}
							i += 2 + ((b[i + 2] << 8) | b[i + 3]);
						}
					}
					m_texture = new Texture2D(width, height);
				}
				return m_texture;
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s);
		}

		void Fetch()
		{
			try
			{
				if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(m_url))
					ReadFile();
				else
					Send();
				if (cache && m_error == null)
					Caching.Store(m_url, cacheHash, m_bytes);
			}
			catch (Exception e)
			{
				Exception cause = e.GetBaseException();
				m_error = cause is OperationCanceledException ? "Request aborted" : cause.Message;
			}
			m_isDone = true;
			lock (sync)
			{
				pending--;
				Monitor.PulseAll(sync);
			}
		}

		void ReadFile()
		{
			string path = m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(m_url).LocalPath : m_url;
			if (File.Exists(path))
				m_bytes = File.ReadAllBytes(path);
			else
				m_error = "Couldn't open file " + path;
		}

		void Send()
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, m_url);
			using (HttpResponseMessage response = client.SendAsync(request, cancel.Token).Result)
			{
				// Unity names response headers in capitals, with the status line as STATUS
				m_responseHeaders["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
					m_responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
					m_responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
				m_bytes = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode)
					m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
		}
	}
}
