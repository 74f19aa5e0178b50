/*
 * A callback type given a request's URL and HTTP method.
 */
namespace NorneRel
{
	public delegate void RequestNotification(string url, string httpMethod);
}
