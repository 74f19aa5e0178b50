/*
 * Turns each ad-conversion call into one Debug.Log line that names a Facebook standard event and a
 * detail text built from the arguments. It keeps no state, so calls can come in any order.
 */
using UnityEngine;

/// <summary>
/// Facebook app events for ad conversion: the standard events, logged as sent.
/// </summary>
public class FacebookAdsEventTracker : IAdsEventTracker
{
	public void ActivateApp()
	{
		log("fb_mobile_activate_app", string.Empty);
	}

	public void ViewedScreen(string screen)
	{
		// Screen views and content views log the same content-view event, so only the detail text
		// tells them apart.
		log("fb_mobile_content_view", screen);
	}

	public void ViewedContent(string contentType, string contentId, float price)
	{
		log("fb_mobile_content_view", contentType + " " + contentId + " " + price);
	}

	public void Purchase(string transactionId, string productId, double price)
	{
		log("fb_mobile_purchase", productId + " " + price + " USD (" + transactionId + ")");
	}

	public void SpentCredits(int amount, string currency)
	{
		log("fb_mobile_spent_credits", amount + " " + currency);
	}

	public void LastLevelRetryCount(int retryCount)
	{
		log("LastLevelRetryCount", retryCount.ToString());
	}

	private void log(string appEvent, string detail)
	{
		Debug.Log("Facebook app event: " + appEvent + " " + detail);
	}
}
