using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The booster chests on the map, from the app file BoosterChestData.json: each sits on a level
/// node (at Offset, facing ChestDirection) and gives its booster when that level is reached.
/// </summary>
public class BoosterChestUtil
{
	private const string CHEST_FILE = "BoosterChestData.json";

	public enum BoosterChestDirection
	{
		Left,
		Right
	}

	public class BoosterChestData
	{
		public int LevelID;
		public BoosterTypeDef GiftType;
		public Vector2 Offset;
		public BoosterChestDirection ChestDirection;
	}

	private static List<BoosterChestData> chests = new List<BoosterChestData>();

	public static void LoadData()
	{
		string text = FileManager.LoadAppFile(CHEST_FILE);
		BoosterChestData[] loaded = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<BoosterChestData[]>(text);
		chests = loaded == null ? new List<BoosterChestData>() : new List<BoosterChestData>(loaded);
	}

	public static List<BoosterChestData> GetDataList()
	{
		return chests;
	}

	/// <summary>
	/// The booster of the chest on this level, or None.
	/// </summary>
	public static BoosterTypeDef GetGiftFromLevelID(int levelId)
	{
		BoosterChestData chest = chests.Find(c => c.LevelID == levelId);
		return chest == null ? BoosterTypeDef.None : chest.GiftType;
	}
}
