using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using JsonFx.Json;
using NorneRel;
using NorneRel.Request;

public partial class PPLSDK
{
	/// <summary>
	/// The signed-in player's friends: the other players the SDK backend knows, with their furthest
	/// node, loaded at sign-in.
	/// </summary>
	public static class FriendStore
	{
		private static List<FriendData> friends = new List<FriendData>();
		private static List<InvitableFriendData> invitableFriends = new List<InvitableFriendData>();

		/// <summary>
		/// The friend with this id; a stranger gets a FriendData with an empty name.
		/// </summary>
		public static FriendData GetFriendDataBySocialId(string socialId)
		{
			FriendData friend = friends.Find(f => f.SocialId == socialId);
			if (friend == null)
			{
				friend = new FriendData();
				friend.SocialId = socialId;
				friend.Name = string.Empty;
			}
			return friend;
		}

		public static List<FriendData> GetFriendList()
		{
			return new List<FriendData>(friends);
		}

		/// <summary>
		/// Friends who do not play yet, from the social network, in the order it gave them.
		/// </summary>
		public static List<InvitableFriendData> GetInvitableFriendList()
		{
			return invitableFriends;
		}

		internal static void Load(Action<bool> done)
		{
			callServer("users/{0}/friends", null, IWWW2_HttpMethod.GET, delegate(bool success, string body)
			{
				if (success)
				{
					friends.Clear();
					foreach (UserAnswer user in JsonReader.Deserialize<FriendsAnswer>(body).friends)
					{
						FriendData friend = new FriendData();
						friend.SocialId = user.id;
						friend.Name = user.name;
						friend.Level = user.level;
						friends.Add(friend);
					}
				}
				FB.API("me/invitable_friends", HttpMethod.GET, delegate(FBResult result)
				{
					invitableFriends = new List<InvitableFriendData>();
					if (result.Error == null)
					{
						foreach (InvitableAnswer user in JsonReader.Deserialize<InvitableFriendsAnswer>(result.Text).data)
						{
							InvitableFriendData friend = new InvitableFriendData();
							friend.InvitationId = user.id;
							friend.Name = user.name;
							friend.ProfilePictureUrl = user.picture.data.url;
							invitableFriends.Add(friend);
						}
					}
					done(success);
				}, null);
			});
		}

		internal static void Clear()
		{
			friends.Clear();
			invitableFriends = new List<InvitableFriendData>();
		}

		private class InvitableFriendsAnswer
		{
			public InvitableAnswer[] data;
		}

		private class InvitableAnswer
		{
			public string id;
			public string name;
			public PictureAnswer picture;
		}

		private class PictureAnswer
		{
			public PictureData data;
		}

		private class PictureData
		{
			public string url;
		}

		private class FriendsAnswer
		{
			public UserAnswer[] friends;
		}

		private class UserAnswer
		{
			public string id;
			public string name;
			public int level;
		}
	}

	/// <summary>
	/// Requests between players, kept by the SDK backend: sending an item to friends, asking them
	/// for one, and accepting what they sent or asked. Callbacks get success and the ids of the
	/// requests the call made.
	/// </summary>
	public static class RequestCenter
	{
		public static void SendToFriend(RequestData.ItemType itemType, Action<bool, string[]> callback, int levelId, string[] socialIds)
		{
			send(RequestData.RequestActionType.Send, itemType, levelId, socialIds, callback);
		}

		/// <summary>
		/// Asks every friend; with no friends nothing is sent and the callback gets false.
		/// </summary>
		public static void AskFromFriend(RequestData.ItemType itemType, Action<bool, string[]> callback, int levelId)
		{
			List<string> socialIds = FriendStore.GetFriendList().ConvertAll(f => f.SocialId);
			send(RequestData.RequestActionType.Ask, itemType, levelId, socialIds.ToArray(), callback);
		}

		/// <summary>
		/// The requests waiting for the player; an empty list when signed out or the server fails.
		/// </summary>
		public static void GetMessage(Action<List<RequestData>> callback)
		{
			if (!IsLoggedIn)
			{
				callback(new List<RequestData>());
				return;
			}
			callServer("users/{0}/requests", null, IWWW2_HttpMethod.GET, delegate(bool success, string body)
			{
				callback(success ? new List<RequestData>(JsonReader.Deserialize<RequestsAnswer>(body).requests) : new List<RequestData>());
			});
		}

		/// <summary>
		/// Takes the items friends sent off the server; the caller gives them to the player.
		/// The callback gets the accepted ids.
		/// </summary>
		public static void AcceptSendRequest(List<RequestData> requests, Action<bool, string[]> callback)
		{
			accept(requests, false, callback);
		}

		/// <summary>
		/// Answers friends' asks by sending each the item asked for. The callback gets the ids of
		/// the requests sent.
		/// </summary>
		public static void AcceptAskRequest(List<RequestData> requests, Action<bool, string[]> callback)
		{
			accept(requests, true, callback);
		}

		private static void send(RequestData.RequestActionType actionType, RequestData.ItemType itemType, int levelId, string[] socialIds, Action<bool, string[]> callback)
		{
			if (!IsLoggedIn || socialIds == null || socialIds.Length == 0)
			{
				callback(false, null);
				return;
			}
			SendBody body = new SendBody();
			body.to = socialIds;
			body.actionType = actionType.ToString();
			body.itemType = itemType.ToString();
			body.levelId = levelId;
			callServer("users/{0}/requests", JsonWriter.Serialize(body), IWWW2_HttpMethod.AUTO, delegate(bool success, string answer)
			{
				callback(success, success ? JsonReader.Deserialize<SendAnswer>(answer).ids : null);
			});
		}

		private static void accept(List<RequestData> requests, bool answerAsks, Action<bool, string[]> callback)
		{
			if (!IsLoggedIn || requests == null || requests.Count == 0)
			{
				callback(false, null);
				return;
			}
			AcceptBody body = new AcceptBody();
			body.ids = requests.ConvertAll(r => r.id).ToArray();
			callServer("users/{0}/requests/accept", JsonWriter.Serialize(body), IWWW2_HttpMethod.AUTO, delegate(bool success, string answer)
			{
				if (!success)
				{
					callback(false, null);
					return;
				}
				AcceptAnswer accepted = JsonReader.Deserialize<AcceptAnswer>(answer);
				callback(true, answerAsks ? accepted.sent : accepted.accepted);
			});
		}

		private class SendBody
		{
			public string[] to;
			public string actionType;
			public string itemType;
			public int levelId;
		}

		private class SendAnswer
		{
			public string[] ids;
		}

		private class AcceptBody
		{
			public string[] ids;
		}

		private class AcceptAnswer
		{
			public string[] accepted;
			public string[] sent;
		}

		private class RequestsAnswer
		{
			public RequestData[] requests;
		}
	}

	/// <summary>
	/// The social network's side: invites, feed stories and profile pictures.
	/// </summary>
	public static class SocialHelper
	{
		/// <summary>
		/// Invites friends who do not play, as a social network app request (with no one named, the
		/// player picks them); the callback gets success, the request's id and who it went to.
		/// Only signed-in players can invite.
		/// </summary>
		public static void Invite(string message, string[] to, Action<bool, string, string[]> callback, string title)
		{
			if (!IsLoggedIn)
			{
				if (callback != null)
				{
					callback(false, null, null);
				}
				return;
			}
			FB.AppRequest(message, to, title, delegate(FBResult result)
			{
				AppRequestAnswer answer = result.Error == null ? JsonReader.Deserialize<AppRequestAnswer>(result.Text) : null;
				bool sent = answer != null && answer.request != null;
				Debug.Log("[PPLSDK] " + title + (sent ? " sent to " + string.Join(", ", answer.to) : " not sent: " + (result.Error ?? "cancelled")));
				if (callback != null)
				{
					callback(sent, sent ? answer.request : null, sent ? answer.to : null);
				}
			});
		}

		private class AppRequestAnswer
		{
			public string request;
			public string[] to;
		}

		/// <summary>
		/// Posts an Open Graph action, with its objects' URLs.
		/// </summary>
		public static void PostActivityFeed(string action, Dictionary<string, string> parameters)
		{
			FB.API("me/" + action, HttpMethod.POST, delegate(FBResult result)
			{
				if (result.Error != null)
				{
					Debug.LogWarning("[PPLSDK] Feed post " + action + " failed: " + result.Error);
				}
			}, parameters);
		}

		/// <summary>
		/// Shows the player's picture on holder's sprite renderer. Pictures are not downloaded here:
		/// the sprite is the blank one named "ProfilePicture/" + socialId.
		/// </summary>
		public static void LoadProfilePicture(string socialId, Transform holder)
		{
			if (holder == null)
			{
				return;
			}
			SpriteRenderer picture = holder.GetComponent<SpriteRenderer>();
			if (picture == null)
			{
				picture = holder.gameObject.AddComponent<SpriteRenderer>();
			}
			picture.sprite = Resources.Load<Sprite>("ProfilePicture/" + socialId);
		}
	}
}
