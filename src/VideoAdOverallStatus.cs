using System.Collections.Generic;

/// <summary>
/// The saved use of every placement, and when the daily counts reset (ticks, -1 before the first
/// day is set).
/// </summary>
public class VideoAdOverallStatus
{
	public List<VideoAdStatus> AdStatusList = new List<VideoAdStatus>();
	public long ResetTime = -1;
}
