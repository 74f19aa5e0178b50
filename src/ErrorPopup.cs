/*
 * Side popup that shows a fixed apology message and despawns itself, consuming the input, when the
 * inherited close button is pressed.
 */
using UnityEngine;

public class ErrorPopup : SnapSidePopup
{
	public TextCtrl TextErrorMessage;

	public override void Start()
	{
		base.Start();
		toShow = true;
		TextErrorMessage.Text = "We are sorry. Something went wrong";
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			return true;
		}
		return false;
	}
}
