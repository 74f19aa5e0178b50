using UnityEngine;

/// <summary>
/// The friend list of the brief and summary popups: its slots show the player's best score on
/// the level and an invitation to friends; an hour glass stands in while logging in.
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

	public void SetupFriendSlot(int levelId)
	{
		this.levelId = levelId;
		HideHourGlass();
		if (Slots == null)
		{
			return;
		}
		for (int i = 0; i < Slots.Length; i++)
		{
			FriendSlot slot = Slots[i];
			if (i == 0)
			{
				slot.SetupUserScore(UserProgressHandler.GetInstance().Controller.GetLevelHighScore(levelId), 1);
			}
			else if (i == 1)
			{
				slot.SetupFriendInviteAll();
			}
			slot.gameObject.SetActive(i < 2);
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
