using UnityEngine;

/// <summary>
/// Opening links outside the game.
/// </summary>
public class ApplicationHelper
{
	/// <summary>
	/// Opens url in the browser or the app that handles it. With leavesGame set, the game's
	/// session is ended first, as the player is taken out of the game.
	/// </summary>
	public static void OpenURL(string url, bool leavesGame = false)
	{
		if (string.IsNullOrEmpty(url))
		{
			return;
		}
		if (leavesGame)
		{
			NorneRel.Analytics.AnalyticsCenter.getInstance().endSession();
		}
		Application.OpenURL(url);
	}
}
