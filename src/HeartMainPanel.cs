/*
 * Positions the top heart panel, shows the normal or extra heart bar according to the player's
 * permanent boosters, and slides the panel's Anim child in or out. HidePanel and ShowPanel rely on
 * Start having found Anim.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HeartMainPanel : MonoBehaviour {

	public Transform NormalHeartBar;
	public Transform ExtraHeartBar;
	private Transform Anim;

	void Start () {
		Anim = transform.FindChild("Anim");
		UpdateLayout();
		UpdateSwitchHeartBar ();
	}

	/// <summary>
	/// Pins the panel to the horizontal centre and top edge in scaled units; a 1080×1920 screen
	/// with APP_SCALE 2 gives (270, 960).
	/// </summary>
	private void UpdateLayout() {
		transform.localPosition = new Vector3(
			Screen.width / 2 / Main.APP_SCALE,
			Screen.height / Main.APP_SCALE,
			transform.localPosition.z);
	}

	void Update() {
		if(Main.doUpdateLayout) {
			UpdateLayout();
		}
	}

	public void UpdateSwitchHeartBar()
	{
		List<string> boosterLists = UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList ();
		// Afterwards exactly one bar is active: the extra bar when the PlusMaxHeart permanent
		// booster is owned.
		bool isUpgradedLevel = boosterLists.Contains(BoosterData.PermanentBoosterDict [BoosterTypeDef.PlusMaxHeart]);
		if(isUpgradedLevel)
		{
			ExtraHeartBar.gameObject.SetActive (true);
			NormalHeartBar.gameObject.SetActive (false);
		}else
		{
			ExtraHeartBar.gameObject.SetActive (false);
			NormalHeartBar.gameObject.SetActive (true);
		}
	}

	public void HidePanel(bool skipAnimation = false) {

		if(skipAnimation) {
			Anim.localPosition = new Vector3(0, 400, 0);
		} else {
			Anim.GetComponent<Animation>().Play("BARtop-Out");
		}
	}

	public void ShowPanel(bool skipAnimation = false) {

		// A pending sequence event for the last unlocked node takes over the display, and neither
		// the snap nor the in-animation runs.
		if (SequenceManager.IsAssetShouldPlayFromSequenceEvent(transform, "HeartMainPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false))) {
			SequenceManager.SetDisplayForAsset(transform, "HeartMainPanel", UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false));
		} else {
			if(skipAnimation) {
				Anim.localPosition = new Vector3(0, 0, 0);
			} else {
				Anim.GetComponent<Animation>().Play("BARtop-In");
			}
		}
	}

}
