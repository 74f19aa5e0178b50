using System.Collections.Generic;

/// <summary>
/// A chapter of the map: its levels in play order, and the gate that opens it (the n-th gate is
/// 10000 + n), 0 for a chapter open from the start.
/// </summary>
public class ChapterData
{
	public int ChapterId;
	public int WorldId;
	public int GateId;
	public bool HasBoss;
	public List<int> LevelIds = new List<int>();

	public int LastLevelId
	{
		get { return LevelIds.Count == 0 ? 0 : LevelIds[LevelIds.Count - 1]; }
	}
}
