using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Google Play games: sign-in and achievements. Sign-in and sign-out are reported to the map as
/// messages for destination MAP_DESTINATION (event SIGNED_IN or SIGNED_OUT), picked up on its
/// next frame.
/// </summary>
public class GooglePlayServiceManager
{
	private const int MAP_DESTINATION = 5;
	private const int SIGNED_IN = 6;
	private const int SIGNED_OUT = 8;

	private static bool signedIn;
	private static List<MessageData> messages = new List<MessageData>();

	/// <summary>
	/// Signs the player in; achievements can then be shown.
	/// </summary>
	public static void Init()
	{
		if (signedIn)
		{
			return;
		}
		signedIn = true;
		Debug.Log("Google Play games: signed in");
		post(SIGNED_IN);
	}

	public static bool IsSignIn()
	{
		return signedIn;
	}

	public static void SignOut()
	{
		if (!signedIn)
		{
			return;
		}
		signedIn = false;
		Debug.Log("Google Play games: signed out");
		post(SIGNED_OUT);
	}

	public static void ShowAchievement()
	{
		Debug.Log("Google Play games: achievements shown");
	}

	/// <summary>
	/// The messages waiting for the destination, oldest first.
	/// </summary>
	public static List<MessageData> GetMessageDataListFromDestination(int destination)
	{
		return messages.FindAll(m => m.To == destination);
	}

	public static void ClearMessageDataFromDestination(int destination)
	{
		messages.RemoveAll(m => m.To == destination);
	}

	private static void post(int eventType)
	{
		MessageData message = new MessageData();
		message.To = MAP_DESTINATION;
		message.EventType = eventType;
		messages.Add(message);
	}
}
