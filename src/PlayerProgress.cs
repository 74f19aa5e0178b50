using System.Collections.Generic;
using JungleCubes;
using NorneRel.Data;

/// <summary>
/// The player's progress as it is saved and shared with the server: levels and gates apart, the
/// running search and the permanent boosters owned.
/// </summary>
public class PlayerProgress : IUserData
{
	public List<UserLevel> Levels = new List<UserLevel>();
	public List<UserGate> Gates = new List<UserGate>();
	public LottoResult Lotto = new LottoResult();
	public List<string> PermanentBoosters = new List<string>();

	public void GenerateDefaultData()
	{
		Levels = new List<UserLevel>();
		Gates = new List<UserGate>();
		Lotto = new LottoResult();
		PermanentBoosters = new List<string>();
	}
}
