using System.Collections.Generic;
using JungleCubes;
using NorneRel.Data;

/// <summary>
/// The player's progress as the game works on it: every unlocked node (levels and gates in one
/// list, the old save format), the running search and the permanent boosters owned.
/// </summary>
public class UserProgress : IUserData
{
	public const int FIRST_LEVEL_ID = 1;
	public const int GATE_ID_BASE = 10000;

	public List<UserNode> UserLevelList = new List<UserNode>();
	public LottoResult Lotto = new LottoResult();
	public List<string> PermanentBoosters = new List<string>();

	public static bool IsGateLevel(int nodeId)
	{
		return nodeId >= GATE_ID_BASE;
	}

	/// <summary>
	/// A new player: only the first level is open.
	/// </summary>
	public void GenerateDefaultData()
	{
		UserLevelList = new List<UserNode>();
		UserLevelList.Add(new UserLevel() { NodeId = FIRST_LEVEL_ID });
		Lotto = new LottoResult();
		PermanentBoosters = new List<string>();
	}

	/// <summary>
	/// Takes the saved progress; none, or one with no node, gives a new player's.
	/// </summary>
	public void GenerateFromPlayerProgress(PlayerProgress progress)
	{
		if (progress == null || (progress.Levels.Count == 0 && progress.Gates.Count == 0))
		{
			GenerateDefaultData();
			return;
		}

		UserLevelList = new List<UserNode>();
		UserLevelList.AddRange(progress.Levels.ToArray());
		UserLevelList.AddRange(progress.Gates.ToArray());
		Lotto = progress.Lotto == null ? new LottoResult() : progress.Lotto;
		PermanentBoosters = new List<string>(progress.PermanentBoosters);
	}

	public PlayerProgress ConvertToPlayerProgress()
	{
		PlayerProgress progress = new PlayerProgress();
		foreach (UserNode node in UserLevelList)
		{
			if (node is UserGate)
			{
				progress.Gates.Add((UserGate)node);
			}
			else if (node is UserLevel)
			{
				progress.Levels.Add((UserLevel)node);
			}
		}
		progress.Lotto = Lotto;
		progress.PermanentBoosters = new List<string>(PermanentBoosters);
		return progress;
	}
}
