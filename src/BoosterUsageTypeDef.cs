/// <summary>
/// How a booster is used: chosen before a level, used in play, or permanent.
/// </summary>
public enum BoosterUsageTypeDef
{
	StartGame,
	InGame,
	PermanantBooster
}
