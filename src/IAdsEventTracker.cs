/// <summary>
/// One ad network's conversion tracking, fed by AdsEventCenter.
/// </summary>
public interface IAdsEventTracker
{
	void ActivateApp();
	void ViewedScreen(string screen);
	void ViewedContent(string contentType, string contentId, float price);
	void Purchase(string transactionId, string productId, double price);
	void SpentCredits(int amount, string currency);
	void LastLevelRetryCount(int retryCount);
}
