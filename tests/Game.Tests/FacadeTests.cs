using System;
using System.Collections.Generic;
using System.IO;
using NorneRel;
using NorneRel.Data;
using Soomla.Store;
using StubServer;
using UnityEngine;
using Xunit;

// The SDK facade against the server stand-in: gold and purchases (requests between players: SocialTests).
public class FacadeTests : ServerTestBase
{
	public FacadeTests() : base(false)
	{
		// Stays null until the init callback runs, and RunUntil pumps frames until then.
		bool? started = null;
		PPLSDK.Init("game", "secret", "1.0", success => { started = success; }, null);
		RunUntil(() => started.HasValue);
		Assert.True(started.Value);
	}

	public override void Dispose()
	{
		SoomlaStore.TestPurchasesSucceed = false;
		base.Dispose();
	}

	[Fact]
	public void GoldSpentIsRefusedWhenShortAndSavedWhenNot()
	{
		DataCenter center = (DataCenter)Services.GetService<IDataCenter>();
		int pushes = 0;
		center.OnPushFinishEvent += success => { pushes++; };
		GoldStore.GiveGold(100);
		// 150 is more than the 100 given, so the spend is refused and the balance stays 100.
		Assert.False(GoldStore.SpendGold(150));
		Assert.Equal(100, GoldStore.GetGoldLeft());
		Assert.True(CYROTO.GoldStore.SpendGold(30));
		// Waits for at least one finished push and an empty operation queue, so the spend has
		// reached the server before the device is switched.
		RunUntil(() => pushes > 0 && center.GetOperationCount() == 0);

		// Another device with no saved data reads the account back from the server.
		Engine.Reset(Path.Combine(dataPath, "other-device"), false);
		bool? started = null;
		PPLSDK.Init("game", "secret", "1.0", success => { started = success; }, null);
		RunUntil(() => started.HasValue);
		// 100 - 30 = 70, read back from the server because the other-device path has no save.
		Assert.Equal(70, GoldStore.GetGoldLeft());
	}

	[Fact]
	public void PackIsCreditedOnlyWhenTheMarketAndTheServerBothAccept()
	{
		GoldStore.SetStoreAssets(new TALRORAStoreAssets());
		List<PurchaseStatus> results = new List<PurchaseStatus>();
		int verified = 0;
		Action buy = () => GoldStore.BuyItem("gold_50", result => { results.Add(result.status); }, (amount, productId, price, extra) => { verified += amount; });

		// Market failing gives CANCELED. Market succeeding with the server refusing verification
		// gives ERROR. Both accepting gives SUCCESS and credits 50 once.
		buy();
		SoomlaStore.TestPurchasesSucceed = true;
		buy();
		// Both results are in before the server is told to accept, so the second buy is judged
		// under refusal.
		RunUntil(() => results.Count == 2);
		server.AcceptPurchaseVerification = true;
		buy();
		RunUntil(() => results.Count == 3);

		Assert.Equal(new[] { PurchaseStatus.CANCELED, PurchaseStatus.ERROR, PurchaseStatus.SUCCESS }, results);
		Assert.Equal(50, verified);
		Assert.Equal(50, GoldStore.GetGoldLeft());
	}
}
