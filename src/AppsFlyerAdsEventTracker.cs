using System.Collections.Generic;

/// <summary>
/// AppsFlyer conversion tracking. Purchases are named and priced from the store's product maps
/// given at construction; the social events go through AppsFlyerUtil.
/// </summary>
public class AppsFlyerAdsEventTracker : IAdsEventTracker
{
	private string devKey;
	private Dictionary<string, string> productNames;
	private Dictionary<string, float> productPrices;

	/// <summary>
	/// appId is the iOS app's id; Android needs none.
	/// </summary>
	public AppsFlyerAdsEventTracker(string devKey, Dictionary<string, string> productNames, Dictionary<string, float> productPrices, string appId)
	{
		this.devKey = devKey;
		this.productNames = productNames;
		this.productPrices = productPrices;
	}

	public void ActivateApp()
	{
		AppsFlyer.setAppsFlyerKey(devKey);
		AppsFlyer.trackAppLaunch();
	}

	public void ViewedScreen(string screen)
	{
	}

	public void ViewedContent(string contentType, string contentId, float price)
	{
		AppsFlyer.trackEvent("ViewedContent_" + contentType, contentId);
	}

	/// <summary>
	/// A product missing from the maps is sent under its id, at the price the store reported.
	/// </summary>
	public void Purchase(string transactionId, string productId, double price)
	{
		string name;
		if (!productNames.TryGetValue(productId, out name))
		{
			name = productId;
		}
		float listedPrice;
		if (!productPrices.TryGetValue(productId, out listedPrice))
		{
			listedPrice = (float)price;
		}
		AppsFlyer.trackEvent("Purchase_Product_" + name, listedPrice.ToString());
	}

	public void SpentCredits(int amount, string currency)
	{
	}

	public void LastLevelRetryCount(int retryCount)
	{
	}

	public void TrackRequestGate()
	{
		AppsFlyerUtil.TrackRequestGate();
	}

	public void TrackSendHeart()
	{
		AppsFlyerUtil.TrackSendHeart();
	}

	public void CompletedTutorial()
	{
		AppsFlyerUtil.TrackFinishTutorial();
	}
}
