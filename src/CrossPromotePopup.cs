using UnityEngine;

/// <summary>
/// Shown at the last level node: the game's other titles, closed with its button.
/// </summary>
public class CrossPromotePopup : SnapCenterPopup
{
	public Button2D buttonClose;

	public override void Start()
	{
		base.Start();
		toShow = true;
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
