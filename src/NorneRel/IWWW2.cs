using System;
using System.Collections.Generic;
using System.Net;

namespace NorneRel
{
	/// <summary>
	/// One web request, polled through IsDone.
	/// </summary>
	public interface IWWW2
	{
		string Url { get; }
		Dictionary<string, string> Headers { get; }
		string HTTPMethod { get; }
		bool IsDone { get; }
		HttpStatusCode StatusCode { get; }
		string Error { get; }
		string Text { get; }

		void Execute(Action<IWWW2> onDone);
	}
}
