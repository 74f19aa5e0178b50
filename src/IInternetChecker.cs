/// <summary>
/// Finds out whether the internet can be reached.
/// </summary>
public interface IInternetChecker
{
}
