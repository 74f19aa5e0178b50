/*
 * Keeps static tallies of counts per type and a list of move-range values, and computes their
 * median. Init must run before any Add or Get because both collections start unset; StopCount
 * makes both Add methods do nothing until the next Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelStatUtil {

	private static Dictionary<int, int> countValueDictionary = null;
	
	private static List<int> moveRangeList;
	
	public static void Init()
	{
		countValueDictionary = new Dictionary<int, int>();
		
		moveRangeList = new List<int>();
		
		stopCpunt = false;
	}
	
	private static bool stopCpunt = false;
	public static void StopCount()
	{
		stopCpunt = true;
	}
	
	public static void AddCount(int type)
	{
		if(stopCpunt) return;
		
		// The first occurrence of a type is stored as 1, and later ones increment it.
		if(countValueDictionary.ContainsKey(type))
		{
			//Add value
			countValueDictionary[type]++;
		}
		else
		{
			//Create new data
			countValueDictionary.Add(type, 1);
		}
	}
	
	public static void AddMoveRangeStat(int value)
	{
		if(stopCpunt) return;
		
		moveRangeList.Add(value);
	}
	
	public static int GetCountValue(int type)
	{
		if(countValueDictionary.ContainsKey(type))
		{
			//Return value
			return countValueDictionary[type];
		}
		else
		{
			return 0;
		}
	}
	
	public static float GetMoveMediantValue()
	{
		// Sorts the stored list in place, so the order in which values were added is lost.
		moveRangeList.Sort();
		float result = 0;
		
		if(moveRangeList.Count == 0) return 0;
		
		// An even count averages the two middle values, for example [2,4,6,8] gives (4+6)/2 = 5;
		// an odd count takes the middle one, for example [1,3,9] gives 3.
		if(moveRangeList.Count%2 == 0)
		{
			int first = moveRangeList[(moveRangeList.Count/2) -1];
			int second = moveRangeList[moveRangeList.Count/2];
			result = (first+second)/2f;
		}
		else
		{
			result = (float) moveRangeList[moveRangeList.Count/2];	
		}
		return result;
	}
}
