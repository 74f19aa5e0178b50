using System;

/// <summary>
/// A search for a map piece: drawn when it starts (Result), known to the player once EndTime has
/// passed (Finished).
/// </summary>
public class LottoResult
{
	public enum LottoStatus
	{
		None,
		Pending,
		Finished
	}

	public LottoStatus Status;
	public DateTime EndTime;
	public bool Result;
}
