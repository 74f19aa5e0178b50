// Stand-in for Soomla.Store's SoomlaStore and StoreInventory: the market answers every purchase unpaid (cancelled) unless a test turns purchases on.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Soomla.Store
{
	public static class SoomlaStore
	{
		// Only tests set this; the game and the player never do.
		public static bool TestPurchasesSucceed = false;

		static IStoreAssets storeAssets;

		public static bool Initialize(IStoreAssets assets)
		{
			storeAssets = assets;
			// The market's price strings, as its refresh reports them.
			foreach (VirtualCurrencyPack pack in assets.GetCurrencyPacks())
			{
				PurchaseWithMarket purchase = pack.PurchaseType as PurchaseWithMarket;
				// The price string is built from the asset's own Price with a dollar sign and two
				// decimals (0.99 gives "$0.99"); the real store takes the localized string from
				// the market.
				if (purchase != null)
					purchase.MarketItem.MarketPriceAndCurrency = "$" + purchase.MarketItem.Price.ToString("0.00", CultureInfo.InvariantCulture);
			}
			Debug.Log("SOOMLA: store initialized");
			StoreEvents.SoomlaStoreInitialized();
			return true;
		}

		internal static PurchasableVirtualItem GetItem(string itemId)
		{
			if (storeAssets != null)
			{
				foreach (VirtualCurrencyPack pack in storeAssets.GetCurrencyPacks())
				{
					if (pack.ItemId == itemId)
						return pack;
				}
				foreach (VirtualGood good in storeAssets.GetGoods())
				{
					if (good.ItemId == itemId)
						return good;
				}
			}
			throw new ArgumentException("SOOMLA: no purchasable item with id " + itemId);
		}

		internal static void BuyMarketItem(PurchasableVirtualItem item, string payload)
		{
			string productId = ((PurchaseWithMarket)item.PurchaseType).MarketItem.ProductId;
			if (!TestPurchasesSucceed)
			{
				Debug.Log("SOOMLA: market purchase of " + productId + " cancelled (unpaid)");
				StoreEvents.MarketPurchaseCancelled(item);
				return;
			}
			Debug.Log("SOOMLA: market purchase of " + productId);
			string orderId = Guid.NewGuid().ToString("N");
			Dictionary<string, string> extra = new Dictionary<string, string>();
			extra.Add("orderId", orderId);
			extra.Add("token", "test-token-" + orderId);
			extra.Add("originalJson", "{\"orderId\":\"" + orderId + "\",\"productId\":\"" + productId + "\"}");
			// The signature is always empty in this stub, whereas a real market purchase carries
			// one from the store.
			extra.Add("signature", "");
			StoreEvents.MarketPurchase(item, payload, extra);
		}
	}

	public static class StoreInventory
	{
		public static void BuyItem(string itemId, string payload)
		{
			PurchasableVirtualItem item = SoomlaStore.GetItem(itemId);
			if (!(item.PurchaseType is PurchaseWithMarket))
				throw new ArgumentException("SOOMLA: item " + itemId + " is not bought through the market");
			SoomlaStore.BuyMarketItem(item, payload);
		}
	}
}
