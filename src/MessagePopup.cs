using UnityEngine;

/// <summary>
/// A popup with no class of its own (AssetBundleWarningPopup, RateUsPopup ...): a message whose OK
/// button closes it and answers "OK" to whoever spawned it.
/// </summary>
public class MessagePopup : BasePopup
{
	public const string OK = "OK";

	public Button2D buttonOK;

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonOK != null && buttonOK.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			if (callback != null)
			{
				callback(OK);
			}
			return true;
		}
		return false;
	}
}
