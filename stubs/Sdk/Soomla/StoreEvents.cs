// Stand-in for Soomla.Store's StoreEvents: the store's answers, raised by SoomlaStore.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
	public static class StoreEvents
	{
		public static event Action OnSoomlaStoreInitialized;
		public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;

		internal static void SoomlaStoreInitialized()
		{
			if (OnSoomlaStoreInitialized != null)
				OnSoomlaStoreInitialized();
		}

		internal static void MarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
		{
			if (OnMarketPurchase != null)
				OnMarketPurchase(item, payload, extra);
		}

		internal static void MarketPurchaseCancelled(PurchasableVirtualItem item)
		{
			if (OnMarketPurchaseCancelled != null)
				OnMarketPurchaseCancelled(item);
		}
	}
}
