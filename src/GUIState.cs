/// <summary>
/// Animator "MainState" values of a scene or widget.
/// </summary>
public enum GUIMainState
{
	ActiveIdle = 0,
	FlyIn = 1,
	FlyOut = 2
}

/// <summary>
/// Animator "SubState" values, played over the main state.
/// </summary>
public enum GUISubState
{
	None = 0,
	GoalReminder = 1
}

/// <summary>
/// A state that runs beside the main and sub states; none is used yet.
/// </summary>
public enum IndependentGUIState
{
}

public enum CLICK_STATE
{
	UP,
	DOWN,
	DISABLED
}
