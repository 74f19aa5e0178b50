using System.Collections.Generic;
using NorneRel.Request;

/// <summary>
/// Holds where the signed-in player's friends are on the map: each friend's furthest node as the
/// SDK backend gave it with the friend list at sign-in (0 for a friend who has not played).
/// </summary>
public class FriendProgressHandler
{
	private static FriendProgressHandler instance;

	public static FriendProgressHandler GetInstance()
	{
		if (instance == null)
		{
			instance = new FriendProgressHandler();
		}
		return instance;
	}

	public FriendProgressController Controller { get; private set; }

	public void Initialize()
	{
		Dictionary<string, int> friendNodes = new Dictionary<string, int>();
		foreach (FriendData friend in PPLSDK.FriendStore.GetFriendList())
		{
			friendNodes[friend.SocialId] = friend.Level;
		}
		Controller = new FriendProgressController(friendNodes);
	}
}
