/// <summary>
/// The parts of the game that DebugEx can print for.
/// </summary>
public enum Channel
{
	InternetChecker
}
