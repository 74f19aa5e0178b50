using UnityEngine;

/// <summary>
/// A promotion from the ads promotion list: its button text, and its action and close buttons,
/// whose choice ("action" or "closed") goes to the callback. The action does what the promotion's
/// ActionType says with its CounterActionSource: a link opens it, a purchase buys that store item
/// (after the reconnect popup, as the starter pack does) and closes once it is bought.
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
		if (buttonAction != null && buttonAction.ProcessInput(pressed, hold, released, ray))
		{
			if (PromoData != null && PromoData.ActionType == PromopackageData.COUNTER_ACTION_PURCHASE)
			{
				PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldReconnectPopup, string.Empty, (string status) => {
					if (status == "connected")
					{
						PPLSDK.GoldStore.BuyItem(PromoData.CounterActionSource, purchaseDone, null);
					}
				});
				return true;
			}
			if (PromoData != null && PromoData.ActionType == PromopackageData.COUNTER_ACTION_LINK)
			{
				Application.OpenURL(PromoData.CounterActionSource);
			}
			close("action");
			return true;
		}
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			close("closed");
			return true;
		}
		return false;
	}

	private void purchaseDone(PurchaseResult result)
	{
		if (result.status != PurchaseStatus.SUCCESS)
		{
			Debug.LogWarning("AdsPromotionPopup: purchase of " + PromoData.CounterActionSource + " " + result.status);
			return;
		}
		AdsPromoManager.GetInstance().PurchasePromo(PromoData.Name);
		LevelSelectGUI.GetInstance().ShowPromoIcon(PromoData.Name, false);
		PopupInSceneManager.inst.SpawnPopup(PopupType.BuyGoldRewardPopup, result.goldItem.CurrencyAmount.ToString());
		close("action");
	}

	private void close(string answer)
	{
		PopupInSceneManager.inst.DespawnPopup(this);
		if (callback != null)
		{
			callback(answer);
		}
	}
}
