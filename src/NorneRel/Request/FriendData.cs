namespace NorneRel.Request
{
	/// <summary>
	/// A friend who plays the game.
	/// </summary>
	public class FriendData
	{
		public string SocialId;
		public string Name;
	}
}
