/// <summary>
/// A booster button's state on the screen showing it.
/// </summary>
public class BoosterStatus
{
	public BoosterTypeDef BoosterType;
	public BoosterState CurrentState;
}
