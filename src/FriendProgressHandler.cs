using System.Collections.Generic;
using JsonFx.Json;
using NorneRel;
using NorneRel.Request;
using UnityEngine;

/// <summary>
/// Holds where the signed-in player's friends are on the map. Initialize starts from the friend
/// list (nobody placed yet) and asks the SDK backend for the friends' furthest nodes ("level" of
/// each friend in its friends answer; a friend without one has not played).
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

	private class FriendsAnswer
	{
		public FriendLevel[] friends;
	}

	private class FriendLevel
	{
		public string id;
		public int level;
	}

	private Dictionary<string, int> friendNodes = new Dictionary<string, int>();

	public FriendProgressController Controller { get; private set; }

	public void Initialize()
	{
		friendNodes = new Dictionary<string, int>();
		foreach (FriendData friend in PPLSDK.FriendStore.GetFriendList())
		{
			friendNodes[friend.SocialId] = 0;
		}
		Controller = new FriendProgressController(friendNodes);

		PPLSDK.callServer("users/{0}/friends", null, IWWW2_HttpMethod.GET, delegate(bool success, string body)
		{
			FriendsAnswer answer = success ? JsonReader.Deserialize<FriendsAnswer>(body) : null;
			if (answer == null || answer.friends == null)
			{
				Debug.LogWarning("FriendProgressHandler: friends' progress not loaded");
				return;
			}
			foreach (FriendLevel friend in answer.friends)
			{
				friendNodes[friend.id] = friend.level;
			}
		});
	}
}
