using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The game's tuning, read from the app file GameConfig.json: heart slots and prices, the gold
/// price of the map pieces a gate still needs, cooldowns, the pages the game links to.
/// </summary>
public class GameConfig
{
	private const string CONFIG_FILE = "GameConfig.json";

	public static GameConfig inst;

	public int HeartSlot = 5;
	public int ExtraTicketSlot = 8;
	public int CostPerHeartRefill = 10;
	// Minutes before a heart can be sent to the same friend again.
	public int SentHeartToFriendCountDown = 1440;
	public bool IsForceCombine;
	public string FacebookID = string.Empty;
	public string FacebookUrl = string.Empty;
	public string StaticAdsURL = string.Empty;
	// Price by the number of pieces bought at once: MapPiecePrices[n] for n pieces.
	public List<int> MapPiecePrices = new List<int>();
	public List<HolidayCampaign> HolidayCampaigns = new List<HolidayCampaign>();

	/// <summary>
	/// A missing or unreadable file leaves the defaults above.
	/// </summary>
	public static void LoadGameConfig()
	{
		string text = FileManager.LoadAppFile(CONFIG_FILE);
		inst = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<GameConfig>(text);
		if (inst == null)
		{
			Debug.LogWarning("GameConfig: " + CONFIG_FILE + " not read, using defaults");
			inst = new GameConfig();
		}
	}

	/// <summary>
	/// More pieces than the table lists cost the last price for each piece beyond it.
	/// </summary>
	public int GetMapPiecePrice(int pieceCount)
	{
		if (pieceCount <= 0 || MapPiecePrices.Count == 0)
		{
			return 0;
		}
		if (pieceCount < MapPiecePrices.Count)
		{
			return MapPiecePrices[pieceCount];
		}
		int last = MapPiecePrices.Count - 1;
		int eachBeyond = last == 0 ? MapPiecePrices[0] : MapPiecePrices[last] - MapPiecePrices[last - 1];
		return MapPiecePrices[last] + eachBeyond * (pieceCount - last);
	}

	public string GetStaticAdsURL()
	{
		return StaticAdsURL;
	}
}
