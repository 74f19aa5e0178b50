namespace NorneRel.Data
{
	/// <summary>
	/// Who may read a key on the data server: its owner only, or other players too.
	/// </summary>
	public enum Scope
	{
		PRIVATE,
		PUBLIC
	}
}
