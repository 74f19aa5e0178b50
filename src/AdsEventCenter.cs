using System.Collections.Generic;

/// <summary>
/// Sends the game's conversion events to every ad network tracker added to it.
/// </summary>
public class AdsEventCenter
{
	private static AdsEventCenter instance;
	private List<IAdsEventTracker> trackers = new List<IAdsEventTracker>();

	public static AdsEventCenter GetInstance()
	{
		if (instance == null)
		{
			instance = new AdsEventCenter();
		}
		return instance;
	}

	/// <summary>
	/// A tracker of a type already added replaces the old one.
	/// </summary>
	public void AddTracker(IAdsEventTracker tracker)
	{
		trackers.RemoveAll(t => t.GetType() == tracker.GetType());
		trackers.Add(tracker);
	}

	/// <summary>
	/// The tracker of type T, or null when none was added.
	/// </summary>
	public T GetTracker<T>() where T : class, IAdsEventTracker
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			T found = tracker as T;
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public void ActivateApp()
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.ActivateApp();
		}
	}

	public void ViewedScreen(string screen)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.ViewedScreen(screen);
		}
	}

	public void ViewedContent(string contentType, string contentId, float price)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.ViewedContent(contentType, contentId, price);
		}
	}

	public void Purchase(string transactionId, string productId, double price)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.Purchase(transactionId, productId, price);
		}
	}

	public void SpentCredits(int amount, string currency)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.SpentCredits(amount, currency);
		}
	}

	public void LastLevelRetryCount(int retryCount)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.LastLevelRetryCount(retryCount);
		}
	}
}
