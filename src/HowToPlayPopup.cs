/*
 * Shows a scrollable how-to-play page. Start sizes the slider to the screen and registers the
 * scene state. Update resizes it when the global layout flag is set and polls for messages. The
 * close button, the OK button and any incoming message all restore the previous scene, despawn the
 * popup and tell level select it closed.
 */
using System;
using UnityEngine;
using NewPopup;

public class HowToPlayPopup : SnapSidePopup
{
	public Button2D ButtonOk;
	public Slider Slider;

	/// <summary>
	/// Starts at zero, so the first UpdateLayout always initialises the slider; after that it
	/// reinitialises only when the screen size changes.
	/// </summary>
	private Vector2 oldScreenSize;

	public override void Start ()
	{
		base.Start ();
		UpdateLayout ();
		toShow = true;
		SceneStateManager.SetCurrentSceneState (SceneStateManager.SceneStateType.HowToPlayScene);
	}

	private void UpdateLayout ()
	{
		if (oldScreenSize.x != Screen.width || oldScreenSize.y != Screen.height) {
			oldScreenSize = new Vector2 (Screen.width, Screen.height);
			// maxY depends on the screen height in content units. At 1000 px high and a lossy
			// scale of 1, maxY = 1800 - 1000 - 2600 = -1800.
			Slider.Init (
				30f, //minY
				1800f - Screen.height / this.contentGrp.transform.lossyScale.y - 2600f, //maxY
				new Vector2 (725f, 2600f), //size
				new Vector2 (0f, -1200f)  //origin
			);
		}
	}

	public override void Update ()
	{
		base.Update ();
		if (Main.doUpdateLayout) {
			UpdateLayout ();
		}
		
		CheckSceneStateMessage();
	}

	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null) {
			if (buttonClose.ProcessInput (pressed, hold, released, ray)) {
				closePopup();
				return true;
			}
		}

		if (ButtonOk != null) {
			if (ButtonOk.ProcessInput (pressed, hold, released, ray)) {
				SceneStateManager.SwitchToPreviousScene ();
				PopupInSceneManager.inst.DespawnPopup (this, false, false);
				// Tells level select this popup closed, matching what closePopup sends.
				MessageData msg = new MessageData (){To = (int)SceneManager.SceneName.LevelSelect, From = (int)SceneManager.SceneName.HowToPlayPopup, EventType = (int)SnapScenesConfig.SceneEvent.Close};
				SceneManager.inst.PushMessageData (msg);
				return true;
			}
		}
		
		// The slider is tried last, so button taps are not taken as scroll input.
		if (this.Slider != null) {
			if (this.Slider.ProcessInput (pressed, hold, released, ray)) {
				return true;
			}
		}

		return false;
	}


	private void closePopup ()
	{
		SceneStateManager.SwitchToPreviousScene ();
		PopupInSceneManager.inst.DespawnPopup (this, false, false);
		MessageData msg = new MessageData (){To = (int)SceneManager.SceneName.LevelSelect, From = (int)SceneManager.SceneName.HowToPlayPopup, EventType = (int)SnapScenesConfig.SceneEvent.Close};
		SceneManager.inst.PushMessageData (msg);
	}

	private void CheckSceneStateMessage ()
	{
		var MSG = SceneStateManager.GetMessageDataListFromDestination(SceneStateManager.SceneStateType.HowToPlayScene);
		if (MSG != null && MSG.Count > 0) {
			Utils.LogWarning("HowToPlayPopup.CheckSceneStateMessage() MSG.Count: " + MSG.Count);
			// Every message closes the popup, whatever its event type.
			foreach (var msg in MSG) {
				closePopup();
			}
			SceneStateManager.ClearMessageDataFromDestination(SceneStateManager.SceneStateType.HowToPlayScene);
		}
	}
}
