/// <summary>
/// A friend who has not played yet, someone to bring (back) to the game.
/// </summary>
public class IdleFriend
{
}
