using System.Collections.Generic;

/// <summary>
/// One goal as the goal reminder sees it: the cube types that count for it and how far along it is.
/// </summary>
public class GoalObjectiveData
{
    public List<CubeType> ObjectiveType { get; set; }
    public int CurrentNumber { get; set; }
    public int TargetNumber { get; set; }
    public int RemainTarget { get; set; }
}
