/// <summary>
/// A camera pan the map plays when a level is reached: to node Chapter[TargetChapterNode]/
/// Level[TargetLevelNode], then WaitTime seconds before the map goes on.
/// </summary>
public class PanCameraSequenceData
{
	public int LevelId;
	public int TargetChapterNode;
	public int TargetLevelNode;
	public float WaitTime;
}
