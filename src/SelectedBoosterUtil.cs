using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// The start-of-level boosters the player last chose for each level, offered again on its next
/// brief; kept in the user file SelectedBooster.json.
/// </summary>
public class SelectedBoosterUtil
{
	private const string SELECTION_FILE = "SelectedBooster";

	public class LevelSelection
	{
		public int LevelId;
		public List<BoosterTypeDef> Boosters = new List<BoosterTypeDef>();
	}

	private static List<LevelSelection> selections = new List<LevelSelection>();

	public static void LoadData()
	{
		string text = FileManager.LoadUserFile(SELECTION_FILE + ".json");
		LevelSelection[] saved = string.IsNullOrEmpty(text) ? null : JsonReader.Deserialize<LevelSelection[]>(text);
		selections = saved == null ? new List<LevelSelection>() : new List<LevelSelection>(saved);
	}

	/// <summary>
	/// A new list each call; empty for a level never played with boosters.
	/// </summary>
	public static List<BoosterTypeDef> GetSelectedBoosterFromLevelID(int levelId)
	{
		LevelSelection selection = selections.Find(s => s.LevelId == levelId);
		return selection == null ? new List<BoosterTypeDef>() : new List<BoosterTypeDef>(selection.Boosters);
	}

	public static void SaveSelectedBooster(int levelId, List<BoosterTypeDef> boosters)
	{
		LevelSelection selection = selections.Find(s => s.LevelId == levelId);
		if (selection == null)
		{
			selection = new LevelSelection();
			selection.LevelId = levelId;
			selections.Add(selection);
		}
		selection.Boosters = new List<BoosterTypeDef>(boosters);
		FileManager.SaveJson(selections.ToArray(), SELECTION_FILE, false);
	}
}
