/*
 * Panel that offers a login button or, once logged in, the friend list handled by MoveMe. Its
 * start can be held back by SequenceManager until a heart bar sequence calls
 * StartShowFacebookForSequence, with StartBase running the deferred Element start. After a
 * successful login the friend slots are rebuilt for the stored level id.
 */
using UnityEngine;

public class FriendPanel : Element
{
	public Transform LoginPanel;

	public Button2D ButtonConnect;

	public MoveMe MoveMe;

	private int levelId;

	private string parentPopup = string.Empty;

	public bool IsWaitForHeartBarSequence;

	public bool IsAlreadyStart { get; private set; }

	public string ParentPopup
	{
		get
		{
			return parentPopup;
		}
		set
		{
			parentPopup = value;
		}
	}

	public override void Start()
	{
		// When a sequence event covers this asset at the last unlocked node, an asset not yet
		// displayed is only marked as displayed, and a displayed one waits for the heart bar
		// sequence; a BriefPopup parent starts at once.
		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(base.transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false)))
		{
			if (!SequenceManager.IsAssetShouldDisplay(base.transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false)))
			{
				SequenceManager.SetDisplayForAsset(base.transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
			}
			else
			{
				if (parentPopup == "BriefPopup")
				{
					base.Start();
					IsAlreadyStart = true;
				}
				IsWaitForHeartBarSequence = true;
			}
			IsAlreadyStart = false;
		}
		else
		{
			base.Start();
			IsAlreadyStart = true;
		}
		// Scale is reset on every path, including when base.Start was skipped.
		base.transform.localScale = Vector3.one;
	}

	public void StartBase()
	{
		base.Start();
		base.transform.localScale = Vector3.one;
	}

	public bool StartShowFacebookForSequence()
	{
		// Acts once: the waiting flag is cleared, so later calls return false until Start sets it
		// again.
		if (!IsWaitForHeartBarSequence)
		{
			return false;
		}
		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(base.transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false)))
		{
			SequenceManager.SetDisplayForAsset(base.transform, "FriendPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
		}
		IsWaitForHeartBarSequence = false;
		return true;
	}

	private void Update()
	{
	}

	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (ButtonConnect != null && ButtonConnect.ProcessInput(pressed, hold, released, ray))
		{
			MoveMe.ShowHourGlass();
			LevelSelectGUI levelSelectGUI = LevelSelectGUI.GetInstance();
			if (levelSelectGUI != null)
			{
				levelSelectGUI.UnsubscribeGoldChangedEvent();
			}
			// Recorded before login; if logging in changes the last unlocked node, IsJustPassLevel
			// is cleared.
			int currentLastUnlockedNodeId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false);
			LoginHelper.GetInstance().Login(delegate(bool success)
			{
				if (success)
				{
					MoveMe.SetupFriendSlot(levelId);
					StandardEventWrapper.GetInstance().LoginEvent();
					int lastUnlockedNodeId = UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false);
					if (currentLastUnlockedNodeId != lastUnlockedNodeId)
					{
						UserItemHandler.GetInstance().Controller.IsJustPassLevel = false;
					}
				}
				else
				{
					MoveMe.HideHourGlass();
				}
				if (levelSelectGUI != null)
				{
					levelSelectGUI.SubscribeGoldChangedEvent();
					levelSelectGUI.UpdateMaxHeartNumber();
					levelSelectGUI.UpdateSwitchHeartBar();
				}
			});
			return true;
		}
		// Friend slot input only reaches MoveMe when logged in.
		if (PPLSDK.IsLoggedIn && MoveMe != null && MoveMe.ProcessInput(pressed, hold, released, ray))
		{
			return true;
		}
		return false;
	}

	public void SetLevelId(int levelId)
	{
		this.levelId = levelId;
		MoveMe.SetupFriendSlot(levelId);
	}
}
