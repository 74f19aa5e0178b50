/// <summary>
/// Says whether a holiday reward item is one the player owns already: this game's such items are
/// the permanent boosters.
/// </summary>
public class TALRORAHolidayItemChecker
{
	public bool IsItemUnlocked(string itemId)
	{
		UserProgressController progress = UserProgressHandler.GetInstance().Controller;
		return progress != null && System.Array.IndexOf(progress.GetPermanentBoosters(), itemId) >= 0;
	}
}
