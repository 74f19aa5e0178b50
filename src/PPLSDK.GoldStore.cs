using System;
using System.Collections.Generic;
using UnityEngine;
using NorneRel;
using NorneRel.Gold;
using NorneRel.Purchase;
using NorneRel.Purchase.Soomla;
using Soomla.Store;

public partial class PPLSDK
{
	/// <summary>
	/// The player's gold: the balance is the framework's GoldManager, saved through its gold module
	/// to the account's data; packs are bought through the Soomla store and credited once the
	/// server has verified the purchase.
	/// </summary>
	public class GoldStore
	{
		public delegate void GoldChangeHandler(int gold);
		public delegate void VerifyHandler(int amount, string productId, double price, Dictionary<string, string> extraData);

		public static event GoldChangeHandler OnGoldChanged;

		private static GoldManager goldManager;
		private static Store store;
		private static IPurchaseVerifier verifier;
		private static List<Purchase> purchases = new List<Purchase>();
		private static bool storeHooked;

		protected GoldStore()
		{
		}

		public static IStoreAssets StoreAssets { get; private set; }

		/// <summary>
		/// True once the market has answered the store's start.
		/// </summary>
		public static bool IsGoldMarketActive { get; private set; }

		public static RewardManager RewardManager { get; private set; }

		public static GoldSyncController GoldSyncController { get; private set; }

		public static void SetStoreAssets(IStoreAssets storeAssets)
		{
			StoreAssets = storeAssets;
			if (!storeHooked)
			{
				storeHooked = true;
				StoreEvents.OnSoomlaStoreInitialized += delegate { IsGoldMarketActive = true; };
				StoreEvents.OnMarketPurchase += handleMarketPurchase;
				StoreEvents.OnMarketPurchaseCancelled += handleMarketPurchaseCancelled;
			}
			SoomlaStore.Initialize(storeAssets);
		}

		public static int GetGoldLeft()
		{
			return goldManager == null ? 0 : goldManager.GetGold();
		}

		/// <summary>
		/// Takes the amount off the balance and saves it at once. Refused, changing nothing, when
		/// the balance is short or the amount negative.
		/// </summary>
		public static bool SpendGold(int amount)
		{
			if (goldManager == null || amount < 0 || goldManager.GetGold() < amount)
			{
				return false;
			}
			goldManager.SpendGold(amount);
			PushAccount();
			return true;
		}

		public static void GiveGold(int amount)
		{
			if (goldManager == null)
			{
				return;
			}
			goldManager.AddGold(amount);
			PushAccount();
		}

		public static List<VirtualCurrencyPack> GetVirtualCurrencyPacks()
		{
			if (StoreAssets == null)
			{
				return new List<VirtualCurrencyPack>();
			}
			return new List<VirtualCurrencyPack>(StoreAssets.GetCurrencyPacks());
		}

		/// <summary>
		/// The market item of the pack sold under productId, or null when no pack is.
		/// </summary>
		public static MarketItem GetMarketItemForProductId(string productId)
		{
			foreach (VirtualCurrencyPack pack in GetVirtualCurrencyPacks())
			{
				PurchaseWithMarket purchase = pack.PurchaseType as PurchaseWithMarket;
				if (purchase != null && purchase.MarketItem.ProductId == productId)
				{
					return purchase.MarketItem;
				}
			}
			return null;
		}

		/// <summary>
		/// Buys the pack with this item id. resultCallback gets the outcome; on success verifyCallback
		/// follows with the market's receipt data, after the gold is credited.
		/// </summary>
		public static void BuyItem(string itemId, Action<PurchaseResult> resultCallback, VerifyHandler verifyCallback)
		{
			Purchase purchase = new Purchase();
			purchase.itemId = itemId;
			purchase.resultCallback = resultCallback;
			purchase.verifyCallback = verifyCallback;
			purchases.Add(purchase);
			try
			{
				StoreInventory.BuyItem(itemId, string.Empty);
			}
			catch (ArgumentException e)
			{
				Debug.LogWarning("[GoldStore] " + e.Message);
				finish(purchase, PurchaseResultFactory.Create(PurchaseStatus.ERROR, null));
			}
		}

		/// <summary>
		/// A new account's gold: the balance follows the account's gold module.
		/// </summary>
		internal static void StartAccount(IBackendHandler backendHandler)
		{
			// Purchases waiting for the old account's server are dropped as errors.
			foreach (Purchase purchase in purchases.ToArray())
			{
				finish(purchase, PurchaseResultFactory.Create(PurchaseStatus.ERROR, null));
			}

			goldManager = new GoldManager();
			goldManager.OnUpdate += delegate(int gold)
			{
				if (OnGoldChanged != null)
				{
					OnGoldChanged(gold);
				}
			};
			goldManager.SetGoldSynchronizer(new DataCubesGoldSynchronizer());
			goldManager.AddStoreItemRange(new GenerateItemDataFromJson().GenerateItemList());
			store = new Store();
			goldManager.SetPurchaseManager(store);

			verifier = new FacebookVerification(new PurchaseVerificationBatcher(backendHandler));
			verifier.VerifyComplete += handleVerifyComplete;
			verifier.VerifyFailed += handleVerifyFailed;

			RewardManager = new RewardManager(PPLSDK.account.AccountId);
			GoldSyncController = new GoldSyncController();
		}

		/// <summary>
		/// When the server could not be reached, the balance is the one saved on this device.
		/// </summary>
		internal static void AccountPulled(bool success)
		{
			if (!success)
			{
				int saved = new GoldDataModule().Data.Gold;
				if (saved != goldManager.GetGold())
				{
					goldManager.SetGold(saved);
				}
			}
		}

		private static void handleMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
		{
			Purchase purchase = purchases.Find(p => p.itemId == item.ItemId && p.extra == null);
			if (purchase == null)
			{
				return;
			}
			purchase.pack = item as VirtualCurrencyPack;
			purchase.extra = extra;
			PurchaseWithMarket market = (PurchaseWithMarket)item.PurchaseType;
			string receipt;
			extra.TryGetValue("originalJson", out receipt);
			verifier.VerifyPurchase(market.MarketItem.ProductId, extra["orderId"], receipt);
		}

		private static void handleMarketPurchaseCancelled(PurchasableVirtualItem item)
		{
			Purchase purchase = purchases.Find(p => p.itemId == item.ItemId && p.extra == null);
			if (purchase != null)
			{
				finish(purchase, PurchaseResultFactory.Create(PurchaseStatus.CANCELED, null));
			}
		}

		private static void handleVerifyComplete(string productId)
		{
			Purchase purchase = findVerifying(productId);
			if (purchase == null)
			{
				return;
			}
			// The framework's gold manager credits the pack by its product id.
			store.Complete(productId);
			PushAccount();

			PurchaseWithMarket market = (PurchaseWithMarket)purchase.pack.PurchaseType;
			SoomlaGoldItem goldItem = new SoomlaGoldItem(purchase.pack.CurrencyAmount, productId, market.MarketItem.Price, purchase.extra);
			finish(purchase, PurchaseResultFactory.CreateSuccess(goldItem));
			if (purchase.verifyCallback != null)
			{
				purchase.verifyCallback(goldItem.CurrencyAmount, productId, goldItem.Price, purchase.extra);
			}
		}

		private static void handleVerifyFailed(string productId)
		{
			Purchase purchase = findVerifying(productId);
			if (purchase != null)
			{
				Debug.LogWarning("[GoldStore] The server refused the purchase of " + productId);
				finish(purchase, PurchaseResultFactory.Create(PurchaseStatus.ERROR, null));
			}
		}

		private static Purchase findVerifying(string productId)
		{
			return purchases.Find(p => p.extra != null && ((PurchaseWithMarket)p.pack.PurchaseType).MarketItem.ProductId == productId);
		}

		private static void finish(Purchase purchase, PurchaseResult result)
		{
			purchases.Remove(purchase);
			if (purchase.resultCallback != null)
			{
				purchase.resultCallback(result);
			}
		}

		private class Purchase
		{
			public string itemId;
			public Action<PurchaseResult> resultCallback;
			public VerifyHandler verifyCallback;
			public VirtualCurrencyPack pack;
			public Dictionary<string, string> extra;		//!<The market's receipt; null until the market sold the item
		}

		/// <summary>
		/// The store as the framework's gold manager sees it.
		/// </summary>
		private class Store : IPurchaseManager
		{
			public event Action<string> PurchaseComplete;

			public void Complete(string productId)
			{
				if (PurchaseComplete != null)
				{
					PurchaseComplete(productId);
				}
			}
		}
	}

	/// <summary>
	/// Reports what gold was spent on; each report also saves the balance to the server at once.
	/// </summary>
	public class GoldSyncController
	{
		public void reportAddGold(int amount, string reason)
		{
			report("added " + amount + " (" + reason + ")");
		}

		public void reportBuyHearts(int hearts)
		{
			report("bought " + hearts + " hearts");
		}

		public void reportUnlockChapter(int gateId)
		{
			report("unlocked gate " + gateId);
		}

		public void reportBuyInGameBooster(string[] boosters)
		{
			report("bought in-game boosters " + string.Join(",", boosters));
		}

		public void reportBuyPermanentBooster(string booster)
		{
			report("bought permanent booster " + booster);
		}

		private void report(string what)
		{
			Debug.Log("[GoldStore] " + what + ", " + GoldStore.GetGoldLeft() + " gold left");
			PushAccount();
		}
	}

	/// <summary>
	/// Builds the results that BuyItem hands back.
	/// </summary>
	public class PurchaseResultFactory
	{
		public static PurchaseResult CreateSuccess(SoomlaGoldItem goldItem)
		{
			return Create(PurchaseStatus.SUCCESS, goldItem);
		}

		internal static PurchaseResult Create(PurchaseStatus status, SoomlaGoldItem goldItem)
		{
			PurchaseResult result = new PurchaseResult();
			result.status = status;
			result.goldItem = goldItem;
			return result;
		}
	}
}

/// <summary>
/// The facade's gold store, under the name that files without the facade's name use.
/// </summary>
public class GoldStore : PPLSDK.GoldStore
{
	protected GoldStore()
	{
	}
}
