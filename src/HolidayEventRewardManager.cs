using System.Collections.Generic;

/// <summary>
/// The holiday events (GameConfig's HolidayCampaigns). Whether the player already owns a reward item is asked of
/// the game's registered checkers.
/// </summary>
public class HolidayEventRewardManager
{
	public delegate bool IsItemUnlocked(string itemId);

	private List<IsItemUnlocked> itemCheckers = new List<IsItemUnlocked>();

	public HolidayEventRewardManager(RewardManager rewardManager, GiftManager giftManager)
	{
	}

	public void RegisterItemStatusChecker(IsItemUnlocked checker)
	{
		itemCheckers.Add(checker);
	}

	/// <summary>
	/// True while the named event's dates hold the current time.
	/// </summary>
	public bool IsCampaignActive(string campaignName)
	{
		foreach (HolidayCampaign campaign in GameConfig.inst.HolidayCampaigns)
		{
			if (campaign.Name == campaignName)
			{
				System.DateTime now = DateTimeUtil.Inst.UtcNow;
				return now >= campaign.StartDate && now < campaign.EndDate;
			}
		}
		return false;
	}
}
