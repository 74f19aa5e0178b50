using System.Collections.Generic;

namespace JungleCubes
{
	/// <summary>
	/// A gate the player has reached: the map pieces gathered for it, sent by friends (one a
	/// friend) or bought and found.
	/// </summary>
	public class UserGate : UserNode
	{
		public List<string> FriendMapPieceList = new List<string>();
		public int BoughtMapPieces;
	}
}
