using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The permanent-booster shop, opened from the map's shop button or the fail summary's: a row per
/// permanent booster BoosterManager offers (its buy button and price, or its owned mark), in the
/// order it offers them. A buy is paid with gold through GoldBuyHelper, which opens the gold shop
/// when gold is short. Closing refreshes what the boosters change where it was opened.
/// </summary>
public class ShopPopup : SnapCenterPopup
{
	public Button2D buttonClose;
	public List<Button2D> BuyButtons;
	public List<TextCtrl> PriceTexts;
	public List<Transform> OwnedMarks;

	private List<BoosterTypeDef> boosters;
	private string callFrom = string.Empty;

	public override void Init(string param)
	{
		base.Init(param);
		callFrom = param;
		boosters = BoosterManager.inst.GetAvaliableBoosterByType(BoosterUsageTypeDef.PermanantBooster);
		showRows();
	}

	public override void Start()
	{
		base.Start();
		toShow = true;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (toDestroy)
		{
			return false;
		}
		if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
		{
			closePopup();
			return true;
		}
		for (int i = 0; i < boosters.Count && i < BuyButtons.Count; i++)
		{
			// An owned booster is not sold twice.
			if (BuyButtons[i] != null && !isOwned(boosters[i]) && BuyButtons[i].ProcessInput(pressed, hold, released, ray))
			{
				buy(boosters[i]);
				return true;
			}
		}
		return false;
	}

	private void buy(BoosterTypeDef booster)
	{
		GoldBuyHelper.BuyPermanentBooster(booster, (bool purchaseSuccessful) => {
			if (purchaseSuccessful)
			{
				AnalyticsHelper.getInstance().GetItem(booster.ToString());
				showRows();
			}
		}, Analytics.ScreenType.PermaShopScreen);
	}

	private void showRows()
	{
		for (int i = 0; i < boosters.Count && i < BuyButtons.Count; i++)
		{
			bool owned = isOwned(boosters[i]);
			BuyButtons[i].gameObject.SetActive(!owned);
			PriceTexts[i].Text = BoosterManager.inst.GetCostFromBoosterType(boosters[i]).ToString();
			OwnedMarks[i].gameObject.SetActive(owned);
		}
	}

	private static bool isOwned(BoosterTypeDef booster)
	{
		return UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().Contains(BoosterData.PermanentBoosterDict[booster]);
	}

	/// <summary>
	/// The opener's shop button stops its idle once every booster is owned; on the map the heart
	/// bar and the heart cooldown follow what was bought.
	/// </summary>
	private void closePopup()
	{
		PopupInSceneManager.inst.DespawnPopup(this);
		bool allOwned = boosters.All(isOwned);
		if (callFrom == PopupType.FailPopup)
		{
			SummaryFailPopup failPopup = PopupInSceneManager.inst.GetPopupByType(PopupType.FailPopup) as SummaryFailPopup;
			if (failPopup != null)
			{
				failPopup.StopShopButtonAnimation(allOwned);
			}
		}
		else if (LevelSelectGUI.GetInstance() != null)
		{
			LevelSelectGUI.GetInstance().UpdateMaxHeartNumber();
			LevelSelectGUI.GetInstance().UpdateSwitchHeartBar();
			LevelSelectGUI.GetInstance().StopShopButtonAnimation(allOwned);
			LevelSelect.GetInstance().CheckAndSetupPermanantBooster();
		}
	}
}
