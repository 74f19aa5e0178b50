/// <summary>
/// Draws a map-piece search and says how long it takes.
/// </summary>
public interface ILottoGenerator
{
	bool GetLottoResult();
	double WaitingTimeInHour();
}
