using UnityEngine;

/// <summary>
/// A popup that snaps to the left edge of the screen, half way up, when it starts; its content
/// group lies to the right of it.
/// </summary>
public class SnapSidePopup : BasePopup
{
	public Button2D buttonClose;
	public Transform mainGrp;
	public Transform contentGrp;

	public virtual void Start()
	{
		toShow = false;
		transform.position = PopupInSceneManager.ScreenToWorld(new Vector3(0f, Screen.height / 2f, 0f), transform.position.z);
	}
}
