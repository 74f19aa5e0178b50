using System.Collections.Generic;
using NorneRel.Request;
using UnityEngine;

/// <summary>
/// The friend list of the brief and summary popups: its slots show the player's best score on
/// the level, friends and invitations to friends; an hour glass stands in while logging in.
/// </summary>
public class MoveMe : MonoBehaviour
{
	public Transform HourGlass;
	public FriendSlot[] Slots;

	private int levelId;

	public void ShowHourGlass()
	{
		if (HourGlass != null)
		{
			HourGlass.gameObject.SetActive(true);
		}
	}

	public void HideHourGlass()
	{
		if (HourGlass != null)
		{
			HourGlass.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The player's row first; signed in, then a row per friend (a heart can be sent), then rows
	/// inviting friends who do not play yet, picked at random (a row takes the next one once its
	/// invite is sent); the rows left over invite friends as a whole.
	/// </summary>
	public void SetupFriendSlot(int levelId)
	{
		this.levelId = levelId;
		HideHourGlass();
		if (Slots == null || Slots.Length == 0)
		{
			return;
		}
		Slots[0].SetupUserScore(UserProgressHandler.GetInstance().Controller.GetLevelHighScore(levelId), 1);
		int used = 1;
		if (PPLSDK.IsLoggedIn)
		{
			// friends' scores on the level are not kept by the SDK backend
			foreach (FriendData friend in PPLSDK.FriendStore.GetFriendList())
			{
				if (used < Slots.Length)
				{
					Slots[used].SetupFriendScore(friend.SocialId, 0, used + 1);
					used++;
				}
			}
			List<InvitableFriendData> invitable = PPLSDK.FriendStore.GetInvitableFriendList();
			List<int> toInvite = new List<int>();
			for (int i = 0; i < invitable.Count; i++)
			{
				toInvite.Insert(Random.Range(0, toInvite.Count + 1), i);
			}
			while (used < Slots.Length && toInvite.Count > 0)
			{
				int next = toInvite[0];
				toInvite.RemoveAt(0);
				Slots[used].SetupFriendInvite(invitable[next], toInvite);
				used++;
			}
		}
		if (used < Slots.Length)
		{
			Slots[used].SetupFriendInviteAll();
			used++;
		}
		for (int i = 0; i < Slots.Length; i++)
		{
			Slots[i].gameObject.SetActive(i < used);
		}
	}

	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (Slots == null)
		{
			return false;
		}
		foreach (FriendSlot slot in Slots)
		{
			if (slot.gameObject.activeInHierarchy && slot.ProcessInput(pressed, hold, released, ray, true))
			{
				return true;
			}
		}
		return false;
	}
}
