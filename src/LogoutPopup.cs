/*
 * Confirmation popup. Close just despawns it. Logout signs out, adds one to the level play count,
 * selects level 1 and loads the game screen, still returning false.
 */
using UnityEngine;
using NewPopup;

public class LogoutPopup : SnapSidePopup
{

	public Button2D buttonLogout;

	public override void Start ()
	{
		base.Start ();
		toShow = true;
	}

	public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonClose != null) {
			if (buttonClose.ProcessInput (pressed, hold, released, ray)) {
				PopupInSceneManager.inst.DespawnPopup(this, false, false);
				return true;
			}
		}
		
		if (buttonLogout != null) {
			if (buttonLogout.ProcessInput (pressed, hold, released, ray)){
				LoginHelper.GetInstance().Logout();
				UserProgressHandler.GetInstance().Controller.IncreaseLevelPlayCount(1);
				LevelDataManager.SelectLevelById(1);
				SceneManager.inst.LoadScene("GameScreen", false, true);
			}
		}
		return false;
	}
}
