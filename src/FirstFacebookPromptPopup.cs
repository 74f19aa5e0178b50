/*
 * Asks the player to log in to the social network, either before a level brief or, when Init gets
 * "MessageCenter", before the message center. A successful login closes it and opens the brief
 * popup for LevelId or the message center; a failed one restores the content so the player can
 * retry. Closing in level mode also opens the brief. Close requests can arrive as scene state
 * messages, polled each frame in Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class FirstFacebookPromptPopup : SnapSidePopup
{
	public Button2D ButtonClose;

	public Button2D ButtonConnect;

	public TextCtrl TitleText;

	public TextCtrl BodyText;

	public Element HourGlass;

	private bool isMessageCenter;

	public int LevelId { get; set; }

	public LevelSelectGUI LevelGuiRegerence { get; set; }

	public override void Init(string param)
	{
		base.Init(param);
		// Message center mode swaps in the second title and body; otherwise the prefab texts stay.
		if (param == "MessageCenter")
		{
			isMessageCenter = true;
			TitleText.Text = Localization.T("FirstFacebookTitle2");
			BodyText.Text = Localization.T("FirstFacebookBody2");
		}
		toShow = true;
	}

	public override void Start()
	{
		base.Start();
		// Centers the hourglass between x = 540 and the paper's x, e.g. paper at 100 gives 320,
		// and vertically at half the screen height in scaled units.
		HourGlass.transform.localPosition = new Vector3((540f + base.transform.FindChild("Anim/Paper").localPosition.x) * 0.5f, Screen.height * 0.5f / Main.APP_SCALE, HourGlass.transform.localPosition.z);
		SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.FirstFacebookPrompPopup);
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray))
		{
			closePopup();
			return true;
		}
		if (ButtonConnect != null && ButtonConnect.ProcessInput(pressed, hold, released, ray))
		{
			if (PPLSDK.IsLoggedIn)
			{
				PopupInSceneManager.inst.SpawnPopup(PopupType.LogoutPopup);
			}
			else
			{
				// Content is hidden and the hourglass shown for the duration of the login; both
				// are undone in the callback.
				contentGrp.gameObject.SetActive(false);
				HourGlass.Initialize();
				LevelSelectGUI levelSelectGUI = LevelSelectGUI.GetInstance();
				if (levelSelectGUI != null)
				{
					// Gold-change events are paused during login and resubscribed in the callback
					// whether or not it succeeded.
					levelSelectGUI.UnsubscribeGoldChangedEvent();
				}
				LoginHelper.GetInstance().Login(delegate(bool success)
				{
					if (levelSelectGUI != null)
					{
						levelSelectGUI.SubscribeGoldChangedEvent();
					}
					HourGlass.Destroy();
					if (success)
					{
						if (isMessageCenter)
						{
							closeAndOpenMessageCenter();
						}
						else
						{
							closeCurrentPopupAndOpenBrieftScene();
						}
						StandardEventWrapper.GetInstance().LoginEvent();
						LevelSelectGUI currentLevelSelectGUI = LevelSelectGUI.GetInstance();
						if (currentLevelSelectGUI != null)
						{
							currentLevelSelectGUI.UpdateMaxHeartNumber();
							currentLevelSelectGUI.UpdateSwitchHeartBar();
						}
					}
					else
					{
						// On failure the content returns and the connect button is reset so it can
						// be pressed again.
						contentGrp.gameObject.SetActive(true);
						ButtonConnect.Initialize();
					}
				});
			}
			return true;
		}
		return false;
	}

	private void closePopup()
	{
		// The scene state is restored before despawning, since Start set it to this popup's state.
		SceneStateManager.SwitchToPreviousScene();
		if (isMessageCenter)
		{
			PopupInSceneManager.inst.DespawnPopup(this);
		}
		else
		{
			closeCurrentPopupAndOpenBrieftScene();
		}
	}

	private void closeCurrentPopup()
	{
		PopupInSceneManager.inst.DespawnPopup(this);
		MessageData messageData = new MessageData
		{
			To = (int)SceneManager.Scene.GameScene,
			From = 6,
			EventType = SceneEvent.Close
		};
		SceneManager.inst.PushMessageData(messageData);
	}

	private void closeCurrentPopupAndOpenBrieftScene()
	{
		closeCurrentPopup();
		// The level is selected before spawning so the brief popup shows LevelId;
		// LevelGuiRegerence must be set by the spawner, or the last line throws.
		LevelDataManager.SelectLevelById(LevelId);
		PopupInSceneManager.inst.SpawnPopup(PopupType.BriefPopup);
		LevelGuiRegerence.SetShowGUI(false);
	}

	private void closeAndOpenMessageCenter()
	{
		PopupInSceneManager.inst.DespawnPopup(this);
		PopupInSceneManager.inst.SpawnPopup(PopupType.MessageCenterPopup);
	}

	public override void Update()
	{
		base.Update();
		CheckSceneStateMessage();
	}

	private void CheckSceneStateMessage()
	{
		// Messages addressed to this popup's scene state are read every frame and then cleared so
		// each is handled once.
		List<MessageData> messageDataListFromDestination = SceneStateManager.GetMessageDataListFromDestination(SceneStateManager.SceneStateType.FirstFacebookPrompPopup);
		if (messageDataListFromDestination != null && messageDataListFromDestination.Count > 0)
		{
			Utils.LogWarning("FirstFacebookPromptPopup.CheckSceneStateMessage() MSG.Count: " + messageDataListFromDestination.Count);
			foreach (MessageData item in messageDataListFromDestination)
			{
				// A close request from elsewhere.
				if (item.EventType == SceneStateManager.SceneEvent.Close)
				{
					Utils.LogWarning("FirstFacebookPromptPopup.CheckSceneStateMessage() msg.EventType: SceneEvent.Close");
					closePopup();
				}
			}
			SceneStateManager.ClearMessageDataFromDestination(SceneStateManager.SceneStateType.FirstFacebookPrompPopup);
		}
	}
}
