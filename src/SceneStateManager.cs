using System.Collections.Generic;

/// <summary>
/// Which scene or popup the player is in, with the ones before it, and the message lists that
/// scenes and popups read by destination. The back key posts to the current state's list.
/// </summary>
public static class SceneStateManager
{
	// A state's number is its list's destination.
	public enum SceneStateType
	{
		None = 0,
		GamePlayScene = 4,
		AdventureScene = 5,
		BriefingScene = 30,
		BoosterExplanationScene = 31,
		BoosterActive = 32,
		ChapterGatePopup = 33,
		ComingSoonPopup = 34,
		GoldStorePopup = 35,
		HeartRefillPopup = 36,
		HowToPlayScene = 37,
		MessageCenterPopup = 38,
		OptionScene = 39,
		StarterPackagePopup = 40,
		FirstFacebookPrompPopup = 41
	}

	// Constants, as callers compare them with MessageData.EventType without a cast.
	public static class SceneEvent
	{
		public const int Close = 1;
	}

	private static List<SceneStateType> history = new List<SceneStateType>();
	private static Dictionary<int, List<MessageData>> lists = new Dictionary<int, List<MessageData>>();

	public static SceneStateType CurrentScene { get; private set; }

	public static bool IsLoading;

	public static void Init()
	{
		ResetSceneState();
		CurrentScene = SceneStateType.None;
		lists.Clear();
		IsLoading = false;
	}

	public static void ResetSceneState()
	{
		history.Clear();
	}

	public static void SetCurrentSceneState(SceneStateType state)
	{
		if (state == CurrentScene)
		{
			return;
		}
		history.Add(CurrentScene);
		CurrentScene = state;
	}

	public static void SwitchToPreviousScene()
	{
		if (history.Count == 0)
		{
			return;
		}
		CurrentScene = history[history.Count - 1];
		history.RemoveAt(history.Count - 1);
	}

	public static void PushMessageData(MessageData data)
	{
		List<MessageData> list;
		if (!lists.TryGetValue(data.To, out list))
		{
			list = new List<MessageData>();
			lists[data.To] = list;
		}
		list.Add(data);
	}

	/// <summary>
	/// The back key: the map goes back to the title, the option popup resumes the game, any other
	/// state is asked to close.
	/// </summary>
	public static void PostBackKey()
	{
		int eventType = SceneEvent.Close;
		if (CurrentScene == SceneStateType.AdventureScene)
		{
			eventType = global::SceneEvent.Back;
		}
		else if (CurrentScene == SceneStateType.OptionScene)
		{
			eventType = global::SceneEvent.Resume;
		}
		MessageData msg = new MessageData();
		msg.To = (int)CurrentScene;
		msg.EventType = eventType;
		PushMessageData(msg);
	}

	public static List<MessageData> GetMessageDataListFromDestination(int destination)
	{
		List<MessageData> list;
		lists.TryGetValue(destination, out list);
		return list;
	}

	public static List<MessageData> GetMessageDataListFromDestination(SceneStateType destination)
	{
		return GetMessageDataListFromDestination((int)destination);
	}

	public static void ClearMessageDataFromDestination(int destination)
	{
		lists.Remove(destination);
	}

	public static void ClearMessageDataFromDestination(SceneStateType destination)
	{
		ClearMessageDataFromDestination((int)destination);
	}
}
