using UnityEngine;

/// <summary>
/// Asks to confirm buying the booster named by its argument. OK answers the booster's name to
/// the callback when the popup is to have the purchase made, "ok" when it only informs.
/// </summary>
public class ShopConfirmPopup : SnapCenterPopup
{
	public Button2D buttonOk;
	public Button2D buttonClose;

	public bool ShouldProcessPurchaseBooster = true;

	private string booster = string.Empty;

	public override void Init(string param)
	{
		base.Init(param);
		booster = param;
	}

	public override void Start()
	{
		base.Start();
		toShow = true;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (buttonOk != null && buttonOk.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			if (callback != null)
			{
				callback(ShouldProcessPurchaseBooster ? booster : "ok");
			}
			return true;
		}
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			PopupInSceneManager.inst.DespawnPopup(this);
			if (callback != null)
			{
				callback("cancelled");
			}
			return true;
		}
		return false;
	}
}
