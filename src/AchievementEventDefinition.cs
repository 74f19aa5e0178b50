/// <summary>
/// An achievement: reached when events of its type add up to Target (for level events, Target
/// different levels).
/// </summary>
public class AchievementEventDefinition
{
	public enum EventDataType
	{
		SendHeart,
		UnlockLevel,
		Attain3Stars,
		DestroyCubes,
		CreateCombingPerMove,
		TimeBombTrigger
	}

	public string Id;
	public EventDataType EventType;
	public int Target;
}
