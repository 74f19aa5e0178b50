using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's levels and chapters, loaded once by the game's loader, and the level the player has
/// chosen to play. Node ids: levels count from 1; the n-th gate is 10000 + n.
/// </summary>
public class LevelDataManager
{
	/// <summary>
	/// Fills the chapters, in play order, and the levels by id.
	/// </summary>
	public delegate void LevelDataPackLoader(List<ChapterData> chapters, Dictionary<int, LevelData> levels);

	public static List<ChapterData> adventureData = new List<ChapterData>();
	public static Dictionary<int, LevelData> levelDataPack = new Dictionary<int, LevelData>();

	private static LevelData selectedLevelData;

	public static void Init(LevelDataPackLoader loader)
	{
		adventureData = new List<ChapterData>();
		levelDataPack = new Dictionary<int, LevelData>();
		selectedLevelData = null;
		loader(adventureData, levelDataPack);
		Debug.Log("LevelDataManager: " + levelDataPack.Count + " levels in " + adventureData.Count + " chapters");
	}

	/// <summary>
	/// The node after the last level: shown on the map as the levels still to come.
	/// </summary>
	public static int ComingSoonNodeId
	{
		get
		{
			int maxId = 0;
			foreach (int id in levelDataPack.Keys)
			{
				if (id > maxId)
				{
					maxId = id;
				}
			}
			return maxId + 1;
		}
	}

	public static int ChapterCount
	{
		get { return adventureData.Count; }
	}

	public static LevelData GetLevelDataById(int id)
	{
		LevelData data;
		levelDataPack.TryGetValue(id, out data);
		return data;
	}

	/// <summary>
	/// An id with no level (a gate, the coming-soon node) selects nothing and logs it.
	/// </summary>
	public static void SelectLevelById(int id)
	{
		selectedLevelData = GetLevelDataById(id);
		if (selectedLevelData == null)
		{
			Debug.LogWarning("LevelDataManager: no level " + id);
		}
	}

	public static LevelData GetSelectedLevelData()
	{
		return selectedLevelData;
	}

	public static void ClearSelectedLevleData()
	{
		selectedLevelData = null;
	}

	/// <summary>
	/// The chapter holding a level, or the chapter a gate ends; null for an unknown node.
	/// </summary>
	public static ChapterData GetChapterData(int nodeId)
	{
		foreach (ChapterData chapter in adventureData)
		{
			if (chapter.GateId == nodeId || chapter.LevelIds.Contains(nodeId))
			{
				return chapter;
			}
		}
		return null;
	}

	public static int GetChapterNo(int nodeId)
	{
		ChapterData chapter = GetChapterData(nodeId);
		return chapter == null ? 0 : chapter.ChapterId;
	}

	/// <summary>
	/// 0 for an unknown node.
	/// </summary>
	public static int GetWorldIdByLevelId(int nodeId)
	{
		ChapterData chapter = GetChapterData(nodeId);
		return chapter == null ? 0 : chapter.WorldId;
	}

	public static List<int> GetChapterIdsByWorldId(int worldId)
	{
		List<int> ids = new List<int>();
		foreach (ChapterData chapter in adventureData)
		{
			if (chapter.WorldId == worldId)
			{
				ids.Add(chapter.ChapterId);
			}
		}
		return ids;
	}

	public static int[] GetGateIdsByWorldId(int worldId)
	{
		List<int> ids = new List<int>();
		foreach (ChapterData chapter in adventureData)
		{
			if (chapter.WorldId == worldId && chapter.GateId != 0)
			{
				ids.Add(chapter.GateId);
			}
		}
		return ids.ToArray();
	}

	public static int GetMinLevelIdByWorldId(int worldId)
	{
		int minId = 0;
		foreach (ChapterData chapter in adventureData)
		{
			if (chapter.WorldId != worldId)
			{
				continue;
			}
			foreach (int id in chapter.LevelIds)
			{
				if (minId == 0 || id < minId)
				{
					minId = id;
				}
			}
		}
		return minId;
	}

	public static int GetMaxLevelIdByWorldId(int worldId)
	{
		int maxId = 0;
		foreach (ChapterData chapter in adventureData)
		{
			if (chapter.WorldId != worldId)
			{
				continue;
			}
			foreach (int id in chapter.LevelIds)
			{
				if (id > maxId)
				{
					maxId = id;
				}
			}
		}
		return maxId;
	}

	public static int GetLastWorldId()
	{
		int worldId = 0;
		foreach (ChapterData chapter in adventureData)
		{
			if (chapter.WorldId > worldId)
			{
				worldId = chapter.WorldId;
			}
		}
		return worldId;
	}
}
