/// <summary>
/// Ad conversion events as Google Analytics screens and events.
/// </summary>
public class GoogleAdsEventTracker : IAdsEventTracker
{
	private GoogleAnalyticsV3 googleAnalytics;

	public GoogleAdsEventTracker(GoogleAnalyticsV3 googleAnalytics)
	{
		this.googleAnalytics = googleAnalytics;
	}

	public void ActivateApp()
	{
		logEvent("App", "Activate", string.Empty, 0);
	}

	public void ViewedScreen(string screen)
	{
		if (googleAnalytics != null)
		{
			googleAnalytics.LogScreen(screen);
		}
	}

	public void ViewedContent(string contentType, string contentId, float price)
	{
		logEvent("ViewedContent", contentType, contentId, (long)(price * 100));
	}

	/// <summary>
	/// The price goes as cents, e.g. 1.99 as 199.
	/// </summary>
	public void Purchase(string transactionId, string productId, double price)
	{
		logEvent("Purchase", productId, transactionId, (long)System.Math.Round(price * 100));
	}

	public void SpentCredits(int amount, string currency)
	{
		logEvent("SpentCredits", currency, string.Empty, amount);
	}

	public void LastLevelRetryCount(int retryCount)
	{
		logEvent("Level", "RetryCount", string.Empty, retryCount);
	}

	private void logEvent(string category, string action, string label, long value)
	{
		// Main's serialized field may be left empty in a scene.
		if (googleAnalytics != null)
		{
			googleAnalytics.LogEvent(category, action, label, value);
		}
	}
}
