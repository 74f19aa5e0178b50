/// <summary>
/// A booster on offer: when it is used, its gold cost, and the level that unlocks it.
/// </summary>
public class Booster
{
	public BoosterTypeDef BoosterType;
	public BoosterUsageTypeDef UsageType;
	public int Cost;
	public int UnlockLevelId;
	// Whether the player has reached UnlockLevelId.
	public bool UnlockBooster;
}
