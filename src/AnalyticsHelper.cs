/*
 * Each game event becomes an event name plus a string dictionary of parameters. The event is
 * passed to send, which builds the dictionary from alternating key/value arguments and logs it
 * through the registered IAnalyticsManager service, or through the AnalyticsCenter singleton when
 * none is registered. Enum and bool parameters are sent as their ToString text. Backend call
 * timing is a pair of calls: StartBackendAPICall notes the start time under the method and url,
 * and EndBackendAPICall turns it into one event and forgets it.
 */
using System.Collections.Generic;
using UnityEngine;
using NorneRel;
using NorneRel.Analytics;

/// <summary>
/// The game's analytics events: each method names one event and its parameters and hands it to
/// the analytics manager, which sends it to every analytics bridge.
/// </summary>
public class AnalyticsHelper
{
	public enum ItemType
	{
		MapPieces,
		AddMoves,
		AddTime,
		Shuffle,
		RemoveObj,
		RemoveObjType,
		TimeStop,
		RefillHeart
	}

	public enum BoardActionType
	{
		VerBombCreated,
		HorBombCreated,
		SuperBombCreated,
		CrossBombCreated,
		SurBombCreated
	}

	/// <summary>
	/// Screens that are not in Analytics.ScreenType, as GetGold's fromScreen.
	/// </summary>
	public static class FromScreen
	{
		public const string StarterPackPopup = "StarterPackPopup";
	}

	private const string FIRST_ACTION_KEY = "Analytics.FirstActionSent";
	private static AnalyticsHelper instance;
	/// <summary>
	/// Start times are keyed by method, a space, then url; a second start of the same call replaces
	/// the first time.
	/// </summary>
	private Dictionary<string, float> backendCallStarts = new Dictionary<string, float>();

	public static AnalyticsHelper getInstance()
	{
		if (instance == null)
		{
			instance = new AnalyticsHelper();
		}
		return instance;
	}

	public void OpenAppFresh()
	{
		send("OpenAppFresh");
	}

	public void OpenApp()
	{
		send("OpenApp");
	}

	/// <summary>
	/// Sent once per install, at the player's first action on the map.
	/// </summary>
	public void FirstAction()
	{
		if (PlayerPrefs.GetInt(FIRST_ACTION_KEY, 0) == 1)
		{
			return;
		}
		// The flag is set before the event goes out, so the event is sent at most once even if
		// logging throws; clearing PlayerPrefs lets it be sent again.
		PlayerPrefs.SetInt(FIRST_ACTION_KEY, 1);
		PlayerPrefs.Save();
		send("FirstAction");
	}

	public void FBLogin()
	{
		send("FBLogin");
	}

	public void FBLogout()
	{
		send("FBLogout");
	}

	public void PlayLevel(int levelId, string objective, int scoreTarget, bool isReplay, Analytics.ScreenType fromScreen)
	{
		// Booleans go out as True or False and the screen as its enum name.
		send("PlayLevel", "level", levelId.ToString(), "objective", objective, "scoreTarget", scoreTarget.ToString(),
			"replay", isReplay.ToString(), "from", fromScreen.ToString());
	}

	public void ViewScreen(Analytics.ScreenType screen, Analytics.ScreenType fromScreen)
	{
		send("ViewScreen", "screen", screen.ToString(), "from", fromScreen.ToString());
	}

	public void SelectItem(ItemType item)
	{
		SelectItem(item.ToString());
	}

	public void SelectItem(string item)
	{
		send("SelectItem", "item", item);
	}

	public void GetItem(ItemType item)
	{
		GetItem(item.ToString());
	}

	public void GetItem(string item)
	{
		send("GetItem", "item", item);
	}

	public void SelectGold(string productId)
	{
		send("SelectGold", "product", productId);
	}

	public void GetGold(string productId, string fromScreen)
	{
		send("GetGold", "product", productId, "from", fromScreen);
	}

	public void ViralAction(Analytics.ViralActionType action)
	{
		send("ViralAction", "action", action.ToString());
	}

	public void ViewAdvertisement(string from)
	{
		send("ViewAdvertisement", "from", from);
	}

	public void VisitCrossPromoScreenAds(string promotion)
	{
		send("VisitCrossPromoScreenAds", "promotion", promotion);
	}

	public void VisitPauseScreenAds()
	{
		send("VisitPauseScreenAds");
	}

	public void VisitLink(Analytics.ScreenType fromScreen)
	{
		send("VisitLink", "from", fromScreen.ToString());
	}

	public void GameBoardAction(BoardActionType action)
	{
		send("GameBoardAction", "action", action.ToString());
	}

	public void ViewMessage()
	{
		send("ViewMessage");
	}

	public void AcceptMessage(bool acceptAll)
	{
		send("AcceptMessage", "all", acceptAll.ToString());
	}

	public void StartBackendAPICall(string url, string method)
	{
		// realtimeSinceStartup is not scaled by Time.timeScale, so pausing the game does not
		// shorten the measured time.
		backendCallStarts[method + " " + url] = Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Sends how long the call took, in milliseconds, when its start was seen.
	/// </summary>
	public void EndBackendAPICall(string url, string method)
	{
		string key = method + " " + url;
		float started;
		// An end with no matching start, or a second end for the same call, sends nothing.
		if (!backendCallStarts.TryGetValue(key, out started))
		{
			return;
		}
		backendCallStarts.Remove(key);
		// The time is truncated to whole milliseconds: a start at 10.0 s and an end at 10.25 s
		// gives 250.
		int milliseconds = (int)((Time.realtimeSinceStartup - started) * 1000f);
		send("BackendAPICall", "url", url, "method", method, "ms", milliseconds.ToString());
	}

	/// <summary>
	/// keysAndValues alternate: key, value, key, value...
	/// </summary>
	private void send(string eventName, params string[] keysAndValues)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// An odd trailing key is dropped, and a repeated key keeps its last value: (a, 1, a, 2, b)
		// gives only a = 2.
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			parameters[keysAndValues[i]] = keysAndValues[i + 1];
		}
		IAnalyticsManager manager = Services.GetService<IAnalyticsManager>();
		if (manager == null)
		{
			manager = AnalyticsCenter.getInstance();
		}
		manager.LogEvent(eventName, parameters);
	}
}
