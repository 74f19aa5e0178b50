using System.Collections.Generic;
using System.IO;
using PathologicalGames;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class SdkStandInTests
{
	// The board and the effects pool their pieces: a despawned clone goes inactive and is the
	// next one spawned, under the pool's own object, with OnSpawned sent to it again.
	[Fact]
	public void PoolReusesADespawnedClone()
	{
		Engine.Reset(Path.Combine(Path.GetTempPath(), "sdk-stand-in-tests"), false);
		GameObject prefab = new GameObject("Piece");
		prefab.AddComponent<SpawnCounter>();
		SpawnPool pool = PoolManager.Pools.Create("piece");
		Assert.Same(pool, PoolManager.Pools["piece"]);

		Transform first = pool.Spawn(prefab.transform, new Vector3(1f, 2f, 0f), Quaternion.identity);
		Assert.Same(pool.transform, first.parent);
		pool.Despawn(first);
		Assert.False(first.gameObject.activeSelf);

		Transform second = pool.Spawn(prefab.transform, new Vector3(3f, 4f, 0f), Quaternion.identity);
		Assert.Same(first, second);
		Assert.True(second.gameObject.activeSelf);
		Assert.Equal(3f, second.position.x);
		Assert.Equal(2, second.GetComponent<SpawnCounter>().spawns);
	}

	// Billing stays unpaid: a market purchase is cancelled unless the test itself turns purchases on.
	[Fact]
	public void PurchaseIsCancelledUnlessATestAllowsIt()
	{
		VirtualCurrencyPack pack = new VirtualCurrencyPack("15 Gold", "", "gold_15", 15, "currency_gold", new PurchaseWithMarket("hard.currency.15", 1.99));
		SoomlaStore.Initialize(new OnePackAssets { pack = pack });
		Assert.Equal("$1.99", ((PurchaseWithMarket)pack.PurchaseType).MarketItem.MarketPriceAndCurrency);
		List<string> answers = new List<string>();
		System.Action<PurchasableVirtualItem> cancelled = delegate(PurchasableVirtualItem item) { answers.Add("cancelled " + item.ItemId); };
		System.Action<PurchasableVirtualItem, string, Dictionary<string, string>> bought = delegate(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra) { answers.Add("bought " + item.ItemId); };
		StoreEvents.OnMarketPurchaseCancelled += cancelled;
		StoreEvents.OnMarketPurchase += bought;
		try
		{
			StoreInventory.BuyItem("gold_15", "");
			SoomlaStore.TestPurchasesSucceed = true;
			StoreInventory.BuyItem("gold_15", "");
		}
		finally
		{
			SoomlaStore.TestPurchasesSucceed = false;
			StoreEvents.OnMarketPurchaseCancelled -= cancelled;
			StoreEvents.OnMarketPurchase -= bought;
		}
		Assert.Equal(new string[] { "cancelled gold_15", "bought gold_15" }, answers.ToArray());
	}

	class SpawnCounter : MonoBehaviour
	{
		public int spawns;

		void OnSpawned()
		{
			spawns++;
		}
	}

	class OnePackAssets : IStoreAssets
	{
		public VirtualCurrencyPack pack;
		public int GetVersion() { return 0; }
		public VirtualCurrency[] GetCurrencies() { return new VirtualCurrency[0]; }
		public VirtualGood[] GetGoods() { return new VirtualGood[0]; }
		public VirtualCurrencyPack[] GetCurrencyPacks() { return new VirtualCurrencyPack[] { pack }; }
		public VirtualCategory[] GetCategories() { return new VirtualCategory[0]; }
	}
}
