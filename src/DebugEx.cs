using UnityEngine;

/// <summary>
/// Debug output tagged with the part of the game it comes from; printed in debug builds only.
/// </summary>
public class DebugEx
{
	public static void Print(Channel channel, string message)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("[" + channel + "] " + message);
		}
	}
}
