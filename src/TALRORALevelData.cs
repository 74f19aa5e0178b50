using System.Collections.Generic;

/// <summary>
/// A level of this game: its goal (objective, with parallel lists targetType/targetNumber), how it
/// ends (constraint, with objConfig moves or seconds), the limit on one drag (moveLimitation, with
/// moveLimitationConfig, -1 for none) and the board it is played on.
/// </summary>
public class TALRORALevelData : LevelData
{
	// CollectJelly and ClearJellies are other names of the jelly goal DestroyGel: the board keeps
	// JellyCount under ClearJellies, the HUD and the goal list show it under CollectJelly, and the
	// win is judged on it under DestroyGel.
	public enum OBJECTIVE
	{
		DestroyCube,
		ReachScore,
		DropToBottom,
		DestroyGel,
		DefeatBoss,
		Drop4Puzzle,
		ClearBoard,
		CollectJelly = DestroyGel,
		ClearJellies = DestroyGel
	}

	public enum CONSTRAINT
	{
		Move,
		TimeAttack,
		MOVES = Move
	}

	// Another name of the move constraint, the one the board code compares with.
	public static class LEVEL_CONSTRAINT
	{
		public const CONSTRAINT Move = CONSTRAINT.Move;
	}

	public enum LIMITATION_CONSTRAINT
	{
		TileLimitation,
		AreaLimitation,
		TimeLimitation
	}

	// Names match CubeType where a target is a cube, so the board can parse one into the other.
	public enum TARGET_TYPE
	{
		Ruby,
		Sapphire,
		Emerald,
		Topaz,
		Amethyst,
		Heart,
		Star,
		ObjectiveGem1,
		Corn,
		StandardBlocker1,
		StandardCage,
		ColorBomb,
		SurroundBomb,
		CrossBomb,
		VHBomb
	}

	public string boardName;
	public OBJECTIVE objective;
	public CONSTRAINT constraint;
	public int objConfig;
	public LIMITATION_CONSTRAINT moveLimitation;
	public int moveLimitationConfig = -1;
	public List<TARGET_TYPE> targetType = new List<TARGET_TYPE>();
	public List<int> targetNumber = new List<int>();
	public int ControlCubeDroprate;
	public bool DisableBombCreation;
}
