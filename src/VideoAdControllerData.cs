using System.Collections.Generic;

/// <summary>
/// The rewarded video settings: the placements and how many videos a day in all.
/// </summary>
public class VideoAdControllerData
{
	public int TotalTriggerAmountPerday;
	public List<VideoAdData> VideoAdDataList = new List<VideoAdData>();
}
