/// <summary>
/// One rewarded video placement from the shop config: where it triggers, what it gives, how often.
/// </summary>
public class VideoAdData
{
	public string Name;
	public string TriggerPoint;
	public string Reward;
	public int CooldownTime;			//!<Hours before it can show again
	public int ShowAmountPerday;
	public bool IsRepeatable;			//!<False: once per trigger value, e.g. once per level
}
