/*
 * Remembers which popups were shown at which level as "name:levelId" strings held in memory. Init
 * loads them from the user file, UpdateShowStatus adds a key once, and only SaveData writes the
 * list back.
 */
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Popups shown once a level (by popup name and level id), kept in the user file
/// PopupDisplayRecord.json.
/// </summary>
public class PopupDisplayRecordManager
{
	private const string RECORD_FILE = "PopupDisplayRecord";

	private static List<string> shownRecords = new List<string>();

	public static void Init()
	{
		string text = FileManager.LoadUserFile(RECORD_FILE + ".json");
		// An empty or missing file, or JSON that reads as null, starts an empty list.
		string[] saved = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<string[]>(text);
		shownRecords = saved == null ? new List<string>() : new List<string>(saved);
	}

	public static bool IsPopupIsAlreadyShow(string popupName, int levelId)
	{
		return shownRecords.Contains(recordKey(popupName, levelId));
	}

	public static void UpdateShowStatus(string popupName, int levelId)
	{
		string key = recordKey(popupName, levelId);
		if (!shownRecords.Contains(key))
		{
			shownRecords.Add(key);
		}
	}

	public static void SaveData()
	{
		FileManager.SaveJson(shownRecords.ToArray(), RECORD_FILE, false);
	}

	private static string recordKey(string popupName, int levelId)
	{
		// For example, popup "Tutorial" at level 12 gives "Tutorial:12".
		return popupName + ":" + levelId;
	}
}
