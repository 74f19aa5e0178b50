using System.Collections.Generic;
using UnityEngine;

public class RandomUtil
{
	/// <summary>
	/// Returns a random ordering of 0 to n-1 by drawing repeatedly and keeping only unseen indices;
	/// n of zero or less returns an empty list.
	/// </summary>
	public static List<int> GenerateRandomIndexList(int totalMemberCount)
	{
		List<int> result = new List<int>();
		int count = 0;
		while(count < totalMemberCount)
		{
			int rndIndex = Random.Range(0, totalMemberCount);
			if(!result.Exists(e => e==rndIndex) )
			{
				result.Add(rndIndex);
				count = result.Count;
			}
		}
		
		return result;
	}
}
