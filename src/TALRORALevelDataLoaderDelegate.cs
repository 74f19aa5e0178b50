using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Loads this game's level data pack, the app file LevelData/LevelDataPack.json: its "Chapters"
/// (ChapterData) in play order and its "Levels" (TALRORALevelData).
/// </summary>
public class TALRORALevelDataLoaderDelegate
{
	private const string PACK_FILE = "LevelData/LevelDataPack.json";

	private class PackFile
	{
		public List<ChapterData> Chapters;
		public List<TALRORALevelData> Levels;
	}

	public static void LoadLevelDataPack(List<ChapterData> chapters, Dictionary<int, LevelData> levels)
	{
		string text = FileManager.LoadAppFile(PACK_FILE);
		PackFile pack = JsonReader.Deserialize<PackFile>(text);
		if (pack == null)
		{
			Debug.LogError("TALRORALevelDataLoaderDelegate: no level data in " + PACK_FILE);
			return;
		}

		if (pack.Chapters != null)
		{
			chapters.AddRange(pack.Chapters);
		}
		if (pack.Levels != null)
		{
			foreach (TALRORALevelData level in pack.Levels)
			{
				levels[level.id] = level;
			}
		}
	}
}
