namespace NorneRel
{
	/// <summary>
	/// AUTO lets the request choose: POST with a body, GET without.
	/// </summary>
	public enum IWWW2_HttpMethod
	{
		AUTO,
		GET,
		PUT
	}
}
