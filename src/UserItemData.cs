using NorneRel.Data;

/// <summary>
/// The hearts as saved: how many, and when (UTC ticks) the heart now refilling began.
/// </summary>
public class UserItemData : IUserData
{
	public int Hearts;
	public long RefillStartTicks;

	public void GenerateDefaultData()
	{
		Hearts = 0;
		RefillStartTicks = 0;
	}
}
