using System.Net;

namespace NorneRel
{
	/// <summary>
	/// What a backend request came back with; Body holds the error text when it failed.
	/// </summary>
	public class BackendResult
	{
		public bool Success { get; set; }
		public string Body { get; set; }
		public HttpStatusCode StatusCode { get; set; }
	}
}
