// Stand-in for the Facebook SDK's namespace Facebook: the Graph API's HTTP methods and the SDK's callbacks.
namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST
	}

	public delegate void InitDelegate();

	public delegate void FacebookDelegate(FBResult result);
}
