using UnityEngine;

/// <summary>
/// Gifts held by the player per level, e.g. "five_more_move" for level 12, kept in PlayerPrefs
/// for the account.
/// </summary>
public class GiftManager
{
	private string accountId;

	public GiftManager(string accountId)
	{
		this.accountId = accountId;
	}

	public int GetGiftCount(string gift, int levelId)
	{
		return PlayerPrefs.GetInt(giftKey(gift, levelId), 0);
	}

	public void AddGift(string gift, int levelId, int count)
	{
		PlayerPrefs.SetInt(giftKey(gift, levelId), GetGiftCount(gift, levelId) + count);
		PlayerPrefs.Save();
	}

	private string giftKey(string gift, int levelId)
	{
		return accountId + "/gift/" + gift + "/" + levelId;
	}
}
