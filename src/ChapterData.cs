using System.Collections.Generic;

/// <summary>
/// A chapter of the map: its levels in play order, and the gate at its end that opens the next
/// chapter (chapter n's is 10000 + n), 0 for none.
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
