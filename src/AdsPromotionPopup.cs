using UnityEngine;

/// <summary>
/// A promotion from the ads promotion list: its button text, and its action and close buttons,
/// whose choice ("action" or "closed") goes to the callback.
/// </summary>
public class AdsPromotionPopup : SnapCenterPopup
{
	public TextCtrl ButtonText;
	public Button2D buttonAction;
	public Button2D buttonClose;

	public PromopackageData PromoData { get; private set; }

	public override void Start()
	{
		base.Start();
		toShow = true;
	}

	public void SetupPromoData(PromopackageData data)
	{
		PromoData = data;
		if (ButtonText != null && data != null)
		{
			ButtonText.Text = data.ButtonText;
		}
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		string answer = null;
		if (buttonAction != null && buttonAction.ProcessInput(pressed, hold, released, ray))
		{
			answer = "action";
		}
		else if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			answer = "closed";
		}
		if (answer == null)
		{
			return false;
		}
		PopupInSceneManager.inst.DespawnPopup(this);
		if (callback != null)
		{
			callback(answer);
		}
		return true;
	}
}
