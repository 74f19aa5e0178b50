/*
 * Chooses which goal objectives to highlight on the board and plays a cue sound as each cube
 * type's reminder is shown. ShowHighnestNumberOfGoalObjectiveInBoardData picks the objective with
 * the most remaining target and breaks ties at random. It keeps a shared static list of cube types
 * already shown, so repeated calls move through different objectives until the limit set by
 * SetMaximumGoalObjectiveType is reached and the list restarts. The pause-menu variant makes the
 * same choice without using that list.
 */
using GameScenes.Data.Board;
using System.Collections.Generic;
using System.Linq;

public class GoalRemindingUtil
{
    /// <summary>
    /// Number of shown cube types at which the rotation starts over. Left at zero, the list
    /// restarts on every call, so no objective is skipped.
    /// </summary>
    private static int _maxObjectibeCubeType = 0;
    private static List<CubeType> _currentDisplayCubeTypeList = new List<CubeType>();

    /// <summary>
    /// Plays the sound once per type, so an objective covering several types plays it several
    /// times. A null board shows and plays nothing.
    /// </summary>
    public static void ShowGoalObjectiveInBoardData(List<CubeType> types, BoardData boardData)
    {
        if (boardData != null)
        {
            foreach (var type in types)
            {
                AudioManager.inst.PlaySound(AudioManager.GameSound.GoalbAppear, 0);
                boardData.ShowReminderForCubeType(type);
            }
        }
    }

    /// <summary>
    /// Removes objectives from the caller's list: for each shown type, the first objective
    /// containing it. Example with limit 3 and shown types [A, B]: the count 2 is below 3, so the
    /// objectives for A and B are dropped, and the highest remaining one is shown and its types
    /// appended. Returns null when the board is null, when nothing remains, or when the first tied
    /// objective overlaps the shown types.
    /// </summary>
    public static GoalObjectiveData ShowHighnestNumberOfGoalObjectiveInBoardData(List<GoalObjectiveData> goalObjectiveList, BoardData boardData)
    {
        if (boardData != null)
        {

            if (_currentDisplayCubeTypeList.Count >= _maxObjectibeCubeType)
            {
                _currentDisplayCubeTypeList = new List<CubeType>();
            }

            foreach (var type in _currentDisplayCubeTypeList)
            {
                CubeType typeToRemove = type;
                // Only the first matching objective per type is removed.
                var objToRemove = goalObjectiveList.FirstOrDefault(g => g.ObjectiveType.Contains(typeToRemove));
                if (objToRemove != null)
                {
                    goalObjectiveList.Remove(objToRemove);
                }
            }

            List<GoalObjectiveData> arrangeGoalObjectibe = goalObjectiveList.OrderByDescending(g => g.RemainTarget).ToList();
            if (arrangeGoalObjectibe.Count > 0)
            {
                //--Check Maximum
                int maxNumber = arrangeGoalObjectibe[0].RemainTarget;
                List<GoalObjectiveData> maximumList = arrangeGoalObjectibe.Where(arrangeGoal => arrangeGoal.RemainTarget == maxNumber).ToList();

                GoalObjectiveData maxObjCubeType = maximumList[0];

                // The overlap test uses the first tied objective, even when a different tied one
                // is then picked at random.
                if (!_currentDisplayCubeTypeList.Exists(ct => maxObjCubeType.ObjectiveType.Contains(ct)))
                {
                    if (maximumList.Count == 1)
                    {
                        ShowGoalObjectiveInBoardData(maxObjCubeType.ObjectiveType, boardData);
                        _currentDisplayCubeTypeList.AddRange(maxObjCubeType.ObjectiveType);
                        return maxObjCubeType;
                    }
                    else
                    {
                        int randomNumber = UnityEngine.Random.Range(0, maximumList.Count);
                        GoalObjectiveData goalObjData = maximumList[randomNumber];
                        ShowGoalObjectiveInBoardData(goalObjData.ObjectiveType, boardData);
                        _currentDisplayCubeTypeList.AddRange(goalObjData.ObjectiveType);
                        return goalObjData;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Does not read or update the shown-types list and removes nothing from the caller's list, so
    /// the same objective can be shown again. The objective is returned even when boardData is
    /// null.
    /// </summary>
    public static GoalObjectiveData ShowGoalObjectiveForPauseMenu(List<GoalObjectiveData> goalObjectiveList, BoardData boardData)
    {
        List<GoalObjectiveData> arrangeGoalObjectibe = goalObjectiveList.OrderByDescending(g => g.RemainTarget).ToList();
        if (arrangeGoalObjectibe.Count > 0)
        {
            //--Check Maximun
            int maxNumber = arrangeGoalObjectibe[0].RemainTarget;
            List<GoalObjectiveData> maximunList = arrangeGoalObjectibe.Where(arrangeGoal => arrangeGoal.RemainTarget == maxNumber).ToList();

            GoalObjectiveData maxObjCubeType = maximunList[0];

            if (maximunList.Count == 1)
            {
                ShowGoalObjectiveInBoardData(maxObjCubeType.ObjectiveType, boardData);
                return maxObjCubeType;
            }
            else
            {
                int randomNumber = UnityEngine.Random.Range(0, maximunList.Count);
                ShowGoalObjectiveInBoardData(maximunList[randomNumber].ObjectiveType, boardData);
                return maximunList[randomNumber];
            }
        }
        return null;
    }

    /// <summary>
    /// Groups related variants so that one reminder covers them all: every standard blocker level
    /// maps to all five blocker types, and either target tile maps to both.
    /// </summary>
    public static List<CubeType> GetRelateCubeTypeForGoalReminding(CubeType type)
    {
        List<CubeType> cubeTypeList = new List<CubeType>();

        if (CubeManager.IsStandardBlocker(type))
        {
            cubeTypeList.Add(CubeType.StandardBlocker1);
            cubeTypeList.Add(CubeType.StandardBlocker2);
            cubeTypeList.Add(CubeType.StandardBlocker3);
            cubeTypeList.Add(CubeType.StandardBlocker4);
            cubeTypeList.Add(CubeType.StandardBlocker5);
        }
        else if (type == CubeType.TargetTile1 || type == CubeType.TargetTile2)
        {
            cubeTypeList.Add(CubeType.TargetTile1);
            cubeTypeList.Add(CubeType.TargetTile2);
        }
        else
        {
            cubeTypeList.Add(type);
        }

        return cubeTypeList;
    }

    public static void ResetShowGoalRemindingTypeCount()
    {
        _currentDisplayCubeTypeList = new List<CubeType>();
    }

    public static void SetMaximumGoalObjectiveType(int maxNumber)
    {
        _maxObjectibeCubeType = maxNumber;
    }
}
