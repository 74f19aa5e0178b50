/// <summary>
/// Events a scene receives. Constants rather than an enum: callers compare them with
/// MessageData.EventType (an int) without a cast. A popup's Close shows the scene's GUI again.
/// </summary>
public static class SceneEvent
{
	public const int ShowGUI = 1;
	public const int Close = 1;
	public const int HidenGUI = 2;
	public const int LoadLevel = 3;
	public const int Refresh = 4;
	public const int ChangeLoginUser = 5;
	public const int UpdateSocialData = 6;
	public const int UpdateGiftData = 7;
	public const int RecevieGift = 7;
	public const int Back = 8;
	public const int Resume = 9;
	public const int ShowOptionScene = 10;
	public const int CloseApp = 11;
}

/// <summary>
/// Scene ids the option and message-centre popups address their messages with.
/// </summary>
public enum SceneType
{
	GAMESCREEN = 4,
	MAP = 5,
	OPTION_GAMESCREEN = 6,
	MESSAGECENTERPOPUP = 6
}

/// <summary>
/// Destinations of SceneStateManager's message lists that are scenes rather than popups.
/// </summary>
public enum Dispatcher
{
	MapScreen = SceneStateManager.SceneStateType.AdventureScene
}

/// <summary>
/// The events popups send when they close or reorder the scene's GUI.
/// </summary>
public class SnapScenesConfig
{
	public enum SceneEvent
	{
		Close = 1,
		ORDERING_GUI_ELEMENTS = 12
	}
}

public class GameScene
{
	public const string GAMESCENE_NAME = "GameScreen";
}
