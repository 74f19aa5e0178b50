using UnityEngine;

/// <summary>
/// Asks before giving up the level from the in-game options, over them: confirm leaves the level
/// for the map (its heart was spent at Play), cancel goes back to the options.
/// </summary>
public class GiveupConfirmPopup : BasePopup
{
	public Button2D buttonConfirm;
	public Button2D buttonCancel;
	public TextCtrl detailText;

	public void Start()
	{
		detailText.Text = Localization.T("GiveupConfirmnationDetail");
		toShow = true;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (toDestroy)
		{
			return false;
		}
		if (buttonConfirm != null && buttonConfirm.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			SceneManager.inst.LoadScene("LevelSelect", true, true);
			return true;
		}
		if (buttonCancel != null && buttonCancel.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			return true;
		}
		return false;
	}
}
