namespace NorneRel.Request
{
	/// <summary>
	/// A friend who plays the game.
	/// </summary>
	public class FriendData
	{
		public string SocialId;
		public string Name;
		public int Level;				//!<The friend's furthest node; 0 when they have not played
	}
}
