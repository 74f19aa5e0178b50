using UnityEngine;

/// <summary>
/// A popup that snaps to the middle of the screen when it starts.
/// </summary>
public partial class SnapCenterPopup : BasePopup
{
	public virtual void Start()
	{
		toShow = false;
		transform.position = PopupInSceneManager.ScreenToWorld(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), transform.position.z);
	}
}
