namespace NorneRel.Data
{
	/// <summary>
	/// The error a data server response names; None when it names none.
	/// </summary>
	public enum ResponseError
	{
		None,
		StaleRevision,
		InvalidOperation,
		UnknownError
	}
}
