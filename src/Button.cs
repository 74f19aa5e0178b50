/// <summary>
/// A plain sprite button (the in-game loader's Continue).
/// </summary>
public class Button : Button2D
{
}
