using System.Collections.Generic;

/// <summary>
/// One placement's use today: times shown, its cooldown (ticks, -1 when none) and the trigger
/// values already rewarded.
/// </summary>
public class VideoAdStatus
{
	public string AdName;
	public int CurrentAdsTriggerTime;
	public long StartTime = -1;
	public long EndTime = -1;
	public List<string> DataValue = new List<string>();
	public bool IsAvaliable;
}
