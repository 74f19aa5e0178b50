using System;
using UnityEngine;

/// <summary>
/// Holds the hearts controller; the hearts are kept in the account's local store (file
/// "userItems"). A new player starts with full hearts.
/// </summary>
public class UserItemHandler
{
	public const string ITEM_FILE = "userItems";

	private static UserItemHandler instance;

	public static UserItemHandler GetInstance()
	{
		if (instance == null)
		{
			instance = new UserItemHandler();
		}
		return instance;
	}

	public UserItemController Controller { get; private set; }

	/// <summary>
	/// Needs GameConfig loaded and the progress initialized (the heart slots depend on boosters).
	/// </summary>
	public void Initialize()
	{
		UserItemData data = LocalStorage.ForCurrentAccount().LoadUserData<UserItemData>(ITEM_FILE, false);
		if (data == null)
		{
			data = new UserItemData();
			data.Hearts = GameConfig.inst.HeartSlot;
			data.RefillStartTicks = DateTime.UtcNow.Ticks;
		}
		Controller = new UserItemController(data, saveItems);
		Debug.Log("UserItemHandler: " + Controller.Hearts + " hearts");
	}

	private static void saveItems(UserItemData data)
	{
		LocalStorage.ForCurrentAccount().SaveUserData(data, ITEM_FILE);
	}
}
