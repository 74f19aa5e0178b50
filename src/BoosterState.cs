/// <summary>
/// A booster button's state; the Animator reads its number, so this order matters.
/// </summary>
public enum BoosterState
{
	Idle,
	Selected,
	Disabled
}
