/*
 * Two pieces of static state are kept: the definitions read by Init, and the status that Init
 * loads and later calls change in memory. SendEventMessage and
 * SyncAchievementStatusWithCurrentSaveData both fetch a type's count through getCount, update it,
 * then call checkReached, which records each definition of that type whose Target the count has
 * met. Nothing is written until SaveAchievementStatus runs. Events sent before Init are counted
 * but reach nothing, and Init then replaces the status they changed.
 */
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Counts the game's events toward the achievements of the app file AchievementData.json; the
/// counts and the achievements reached are kept in the user file AchievementStatus.json. Level
/// events (data = the level id) count each level once, combinations per move keep the best move,
/// other events count one each.
/// </summary>
public class AchievementManager
{
	private const string DEFINITION_FILE = "AchievementData.json";
	/// <summary>
	/// Kept without an extension: loading appends .json, while saving passes the bare name.
	/// </summary>
	private const string STATUS_FILE = "AchievementStatus";

	public class EventCount
	{
		public AchievementEventDefinition.EventDataType EventType;
		public int Count;
		public List<string> DataSeen = new List<string>();
	}

	public class AchievementStatus
	{
		public List<EventCount> Counts = new List<EventCount>();
		public List<string> Reached = new List<string>();
	}

	private static List<AchievementEventDefinition> definitions = new List<AchievementEventDefinition>();
	private static AchievementStatus status = new AchievementStatus();

	public static void Init()
	{
		string text = FileManager.LoadAppFile(DEFINITION_FILE);
		// Empty or missing definition text gives an empty list, so no achievement can be reached.
		AchievementEventDefinition[] loaded = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<AchievementEventDefinition[]>(text);
		definitions = loaded == null ? new List<AchievementEventDefinition>() : new List<AchievementEventDefinition>(loaded);

		string saved = FileManager.LoadUserFile(STATUS_FILE + ".json");
		status = string.IsNullOrEmpty(saved) ? null : JsonReader.Deserialize<AchievementStatus>(saved);
		if (status == null)
		{
			status = new AchievementStatus();
		}
	}

	public static void SendEventMessage(AchievementEventDefinition.EventDataType eventType, string data)
	{
		EventCount count = getCount(eventType);
		switch (eventType)
		{
			case AchievementEventDefinition.EventDataType.UnlockLevel:
			case AchievementEventDefinition.EventDataType.Attain3Stars:
				// Each level counts once: unlocking level "12" twice leaves Count at 1.
				if (!count.DataSeen.Contains(data))
				{
					count.DataSeen.Add(data);
					count.Count++;
				}
				break;
			case AchievementEventDefinition.EventDataType.CreateCombingPerMove:
				int combinations;
				if (int.TryParse(data, out combinations))
				{
					// Keeps the best move: reports of 3, 5 then 2 leave Count at 5, and data that
					// is not a number changes nothing.
					count.Count = System.Math.Max(count.Count, combinations);
				}
				break;
			default:
				count.Count++;
				break;
		}
		checkReached(eventType);
	}

	/// <summary>
	/// Brings the counts up to what the saved progress shows (they never go down).
	/// </summary>
	public static void SyncAchievementStatusWithCurrentSaveData(AchievementEventDefinition.EventDataType eventType, int value, string data)
	{
		EventCount count = getCount(eventType);
		// Non-empty data is counted once per value for any event type; empty data raises the count
		// to value, so 4 sent after 7 keeps 7.
		if (!string.IsNullOrEmpty(data))
		{
			if (!count.DataSeen.Contains(data))
			{
				count.DataSeen.Add(data);
				count.Count++;
			}
		}
		else
		{
			count.Count = System.Math.Max(count.Count, value);
		}
		checkReached(eventType);
	}

	public static void SaveAchievementStatus()
	{
		FileManager.SaveJson(status, STATUS_FILE, false);
	}

	public static void ResetAchievementStatusForDebug()
	{
		status = new AchievementStatus();
		SaveAchievementStatus();
	}

	private static EventCount getCount(AchievementEventDefinition.EventDataType eventType)
	{
		// Find takes the first entry of the type, and a new entry is added on first use.
		EventCount count = status.Counts.Find(c => c.EventType == eventType);
		if (count == null)
		{
			count = new EventCount();
			count.EventType = eventType;
			status.Counts.Add(count);
		}
		return count;
	}

	private static void checkReached(AchievementEventDefinition.EventDataType eventType)
	{
		int value = getCount(eventType).Count;
		foreach (AchievementEventDefinition definition in definitions)
		{
			// A reached id is removed only by the debug reset, and one count can reach several
			// definitions at once.
			if (definition.EventType == eventType && value >= definition.Target && !status.Reached.Contains(definition.Id))
			{
				status.Reached.Add(definition.Id);
				Debug.Log("AchievementManager: reached " + definition.Id);
			}
		}
	}
}
