using System;
using System.Collections.Generic;
using System.IO;
using NorneRel;
using NorneRel.Data;
using NorneRel.Request;
using Soomla.Store;
using StubServer;
using UnityEngine;
using Xunit;

// The SDK facade against the server stand-in: gold, purchases, and requests between players.
public class FacadeTests : ServerTestBase
{
	public FacadeTests() : base(false)
	{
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

	static void SignIn(string id)
	{
		if (PPLSDK.IsLoggedIn)
		{
			PPLSDK.Logout();
		}
		FB.LocalUserId = id;
		FB.LocalUserName = id.ToUpper();
		bool? signedIn = null;
		PPLSDK.Login(success => { signedIn = success; });
		RunUntil(() => signedIn.HasValue);
		Assert.True(signedIn.Value);
	}

	static List<RequestData> Messages()
	{
		List<RequestData> messages = null;
		PPLSDK.RequestCenter.GetMessage(list => { messages = list; });
		RunUntil(() => messages != null);
		return messages;
	}

	[Fact]
	public void GoldSpentIsRefusedWhenShortAndSavedWhenNot()
	{
		DataCenter center = (DataCenter)Services.GetService<IDataCenter>();
		int pushes = 0;
		center.OnPushFinishEvent += success => { pushes++; };
		GoldStore.GiveGold(100);
		Assert.False(GoldStore.SpendGold(150));
		Assert.Equal(100, GoldStore.GetGoldLeft());
		Assert.True(CYROTO.GoldStore.SpendGold(30));
		RunUntil(() => pushes > 0 && center.GetOperationCount() == 0);

		// Another device with no saved data reads the account back from the server.
		Engine.Reset(Path.Combine(dataPath, "other-device"), false);
		bool? started = null;
		PPLSDK.Init("game", "secret", "1.0", success => { started = success; }, null);
		RunUntil(() => started.HasValue);
		Assert.Equal(70, GoldStore.GetGoldLeft());
	}

	[Fact]
	public void PackIsCreditedOnlyWhenTheMarketAndTheServerBothAccept()
	{
		GoldStore.SetStoreAssets(new TALRORAStoreAssets());
		List<PurchaseStatus> results = new List<PurchaseStatus>();
		int verified = 0;
		Action buy = () => GoldStore.BuyItem("gold_50", result => { results.Add(result.status); }, (amount, productId, price, extra) => { verified += amount; });

		buy();
		SoomlaStore.TestPurchasesSucceed = true;
		buy();
		RunUntil(() => results.Count == 2);
		server.AcceptPurchaseVerification = true;
		buy();
		RunUntil(() => results.Count == 3);

		Assert.Equal(new[] { PurchaseStatus.CANCELED, PurchaseStatus.ERROR, PurchaseStatus.SUCCESS }, results);
		Assert.Equal(50, verified);
		Assert.Equal(50, GoldStore.GetGoldLeft());
	}

	[Fact]
	public void RequestsSentAndAskedAreReceivedAndAcceptedByTheFriend()
	{
		SignIn("bob");
		SignIn("ann");
		Assert.Equal("BOB", PPLSDK.FriendStore.GetFriendDataBySocialId("bob").Name);
		string[] sent = null;
		PPLSDK.RequestCenter.SendToFriend(RequestData.ItemType.Heart, (success, ids) => { sent = ids; }, 0, new[] { "bob" });
		RunUntil(() => sent != null);
		string[] asked = null;
		CYROTO.RequestCenter.AskFromFriend(RequestData.ItemType.MapPiece, (success, ids) => { asked = ids; }, 10001);
		RunUntil(() => asked != null);

		SignIn("bob");
		List<RequestData> messages = Messages();
		Assert.Equal(2, messages.Count);
		RequestData heart = messages.Find(m => m.actionType == RequestData.RequestActionType.Send);
		RequestData ask = messages.Find(m => m.actionType == RequestData.RequestActionType.Ask);
		Assert.Equal("ann", heart.fromSocialId);
		Assert.Equal(RequestData.ItemType.Heart, heart.itemType);
		Assert.Equal(10001, ask.levelId);

		string[] accepted = null;
		PPLSDK.RequestCenter.AcceptSendRequest(new List<RequestData> { heart }, (success, ids) => { accepted = ids; });
		RunUntil(() => accepted != null);
		Assert.Equal(sent, accepted);
		string[] answered = null;
		PPLSDK.RequestCenter.AcceptAskRequest(new List<RequestData> { ask }, (success, ids) => { answered = ids; });
		RunUntil(() => answered != null);
		Assert.Empty(Messages());

		// Answering the ask sent ann the map piece she asked for.
		SignIn("ann");
		RequestData piece = Assert.Single(Messages());
		Assert.Equal(answered[0], piece.id);
		Assert.Equal(RequestData.RequestActionType.Send, piece.actionType);
		Assert.Equal(RequestData.ItemType.MapPiece, piece.itemType);
		Assert.Equal("bob", piece.fromSocialId);
	}
}
