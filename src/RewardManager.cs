using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// One-time gold rewards: each reward event (Resources/RewardConfig) pays its gold once per id,
/// e.g. "threeStars" once per level. What an account has redeemed is kept in PlayerPrefs.
/// </summary>
public class RewardManager
{
	private static Dictionary<string, int> rewardGold;
	private string accountId;

	public RewardManager(string accountId)
	{
		this.accountId = accountId;
		if (rewardGold == null)
		{
			TextAsset file = Resources.Load<TextAsset>("RewardConfig");
			rewardGold = file == null ? new Dictionary<string, int>() : JsonReader.Deserialize<Dictionary<string, int>>(file.text);
		}
	}

	public bool IsRewardAvailable(string rewardEvent, int id)
	{
		return rewardGold.ContainsKey(rewardEvent) && PlayerPrefs.GetInt(redeemedKey(rewardEvent, id), 0) == 0;
	}

	/// <summary>
	/// Gives the reward's gold and returns it; 0 when it is not available.
	/// </summary>
	public int RedeemReward(string rewardEvent, int id)
	{
		if (!IsRewardAvailable(rewardEvent, id))
		{
			return 0;
		}
		PlayerPrefs.SetInt(redeemedKey(rewardEvent, id), 1);
		PlayerPrefs.Save();
		int gold = rewardGold[rewardEvent];
		PPLSDK.GoldStore.GiveGold(gold);
		PPLSDK.GoldStore.GoldSyncController.reportAddGold(gold, "reward " + rewardEvent + " " + id);
		return gold;
	}

	private string redeemedKey(string rewardEvent, int id)
	{
		return accountId + "/reward/" + rewardEvent + "/" + id;
	}
}
