using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// The holiday events the player has already been taken to, kept in the user file
/// HolidayVisitRecord.json.
/// </summary>
public class HolidayVisitRecordManager
{
	private const string RECORD_FILE = "HolidayVisitRecord";

	private static List<string> visitedEvents = new List<string>();

	public static void Init()
	{
		string text = FileManager.LoadUserFile(RECORD_FILE + ".json");
		string[] saved = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<string[]>(text);
		visitedEvents = saved == null ? new List<string>() : new List<string>(saved);
	}

	public static bool IsEventAlreadyVisit(string eventName)
	{
		return visitedEvents.Contains(eventName);
	}

	public static void SaveAllStatusToFile()
	{
		FileManager.SaveJson(visitedEvents.ToArray(), RECORD_FILE, false);
	}
}
