using System.Collections.Generic;

/// <summary>
/// What every level has, whatever the game: its id and the scores of its one, two and three stars.
/// </summary>
public class LevelData
{
	public int id;
	public List<int> scoreTarget = new List<int>();
}
