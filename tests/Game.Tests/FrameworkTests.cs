using System;
using System.Collections.Generic;
using NorneRel;
using NorneRel.Analytics.Events.Api;
using NorneRel.Analytics.Events.Impl;
using NorneRel.Artifact;
using NorneRel.AssetBundle;
using NorneRel.Data;
using NorneRel.Gold;
using NorneRel.Purchase;
using NorneRel.Purchase.Soomla;
using NorneRel.Utilities.Mono;
using StubServer;
using UnityEngine;
using Xunit;

// The framework's gold, purchase, artifact, asset bundle and analytics parts, against the server stand-in.
public class FrameworkTests : ServerTestBase
{
	/// <summary>
	/// A purchase manager the test finishes by hand. Complete raises PurchaseComplete as a finished
	/// store purchase would. Since the event is invoked without a null check, something must
	/// subscribe before Complete is called.
	/// </summary>
	class Store : IPurchaseManager
	{
		public event Action<string> PurchaseComplete;

		public void Complete(string iapKey)
		{
			PurchaseComplete(iapKey);
		}
	}

	/// <summary>
	/// Never stores or pulls anything and never raises OnGoldUpdate, so the test sees only what
	/// GoldManager counts itself.
	/// </summary>
	class KeptGold : IGoldSynchronizer
	{
		public event Action<IGoldData> OnGoldUpdate;

		public void Synchronize(IGoldData goldData)
		{
		}
	}

	/// <summary>
	/// An artifact manager with no cache: LoadCachedConfig returns null each time. Each save is
	/// recorded as "id revision data" in Saved, so the test can count how many configs were
	/// fetched.
	/// </summary>
	class MemoryArtifacts : ArtifactManager
	{
		public List<string> Saved = new List<string>();

		public override string LoadCachedConfig(string id, string revision)
		{
			return null;
		}

		public override void SaveUpdatedConfig(string id, string revision, string data)
		{
			Saved.Add(id + " " + revision + " " + data);
		}
	}

	public FrameworkTests() : base(false)
	{
	}

	static BackendHandler Backend(string account)
	{
		// Each call makes its own "engine" GameObject with a MonoUtility for the handler to run
		// on.
		BackendHandler backend = new BackendHandler();
		backend.Init(new GameObject("engine").AddComponent<MonoUtility>(), "game", "token", "1.0", account);
		return backend;
	}

	// A started data center for the account, pulled from the server and set as the service.
	static DataCenter Center(string account)
	{
		DataCenter center = new DataCenter();
		// Storage and backend are built on the same account name, so the pull fills that account's
		// local data.
		center.Initialize().WithSyncController(new SyncController(new DataStorage(account), Backend(account)));
		// Registered before the pull, so later lookups of IDataCenter get this center.
		Services.SetService<IDataCenter>(center);
		bool? pulled = null;
		// Subscribed before ProcessInit so the result cannot be missed. The wait ends on success
		// or failure, since the value is not checked.
		center.OnPullFinishEvent += success => { pulled = success; };
		center.ProcessInit(true);
		RunUntil(() => pulled.HasValue);
		return center;
	}

	[Fact]
	public void GoldIsAddedSpentRefusedBelowZeroAndLoadedAgain()
	{
		DataCenter phone = Center("p1");
		GoldManager gold = new GoldManager();
		gold.SetGoldSynchronizer(new DataCubesGoldSynchronizer());
		gold.AddGold(100);
		gold.SpendGold(30);
		// 500 is more than the 70 left after 100 - 30, so this spend is refused and the balance
		// stays 70.
		gold.SpendGold(500);
		Assert.Equal(70, gold.GetGold());

		bool? pushed = null;
		phone.OnPushFinishEvent += success => { pushed = success; };
		phone.Push();
		RunUntil(() => pushed.HasValue);
		Assert.True(pushed.Value);

		// A new center on the same account pulls what was just pushed, and GoldDataModule then
		// reads 70 from it.
		Center("p1");
		Assert.Equal(70, new GoldDataModule().Data.Gold);
	}

	[Fact]
	public void ItemDataListTurnsIntoItemsAndPurchaseCreditsGold()
	{
		List<IItemData> items = new GenerateItemDataFromJson().GenerateItemList();
		Assert.Equal(7, items.Count);
		Assert.Equal(92, items.Find(item => item.IAPKey == "hard.currency.starter").Quantity);

		GoldManager gold = new GoldManager();
		gold.SetGoldSynchronizer(new KeptGold());
		gold.AddStoreItemRange(items);
		Store store = new Store();
		gold.SetPurchaseManager(store);
		// The "hard.currency.50" item credits 50, and the unknown key adds nothing, so the total
		// stays 50.
		store.Complete("hard.currency.50");
		store.Complete("no.such.item");
		Assert.Equal(50, gold.GetGold());
	}

	[Fact]
	public void PurchaseVerificationIsRefusedUnlessTheServerIsToldToAccept()
	{
		FacebookVerification verifier = new FacebookVerification(new PurchaseVerificationBatcher(Backend("p1")));
		string failed = null;
		string completed = null;
		verifier.VerifyFailed += key => { failed = key; };
		verifier.VerifyComplete += key => { completed = key; };

		verifier.VerifyPurchase("hard.currency.15", "tx1", "signed");
		RunUntil(() => failed != null);
		Assert.Equal("hard.currency.15", failed);
		Assert.Null(completed);

		server.AcceptPurchaseVerification = true;
		verifier.VerifyPurchase("hard.currency.50", "tx2", "signed");
		RunUntil(() => completed != null);
		Assert.Equal("hard.currency.50", completed);
	}

	[Fact]
	public void ArtifactConfigIsFetchedSavedAndNotFetchedAgainAtSameRevision()
	{
		// The server holds revision "3" of the "client" config.
		server.SetArtifact("client", "3", "{\"lives\":5}");
		MemoryArtifacts artifacts = new MemoryArtifacts();
		artifacts.backendHandler = Backend("p1");

		// Asked from revision "0", the manager fetches revision 3 and saves it once.
		// NodesInWorkCount reaching 0 marks its requests finished.
		artifacts.CheckConfig("client", "0");
		RunUntil(() => artifacts.NodesInWorkCount == 0);
		Assert.Equal(new string[] { "client 3 {\"lives\":5}" }, artifacts.Saved.ToArray());

		// Asked at the revision already held, nothing new is saved, and Saved keeps its single
		// entry.
		artifacts.CheckConfig("client", "3");
		RunUntil(() => artifacts.NodesInWorkCount == 0);
		Assert.Single(artifacts.Saved);
	}

	[Theory]
	[InlineData("local")]
	[InlineData("remote")]
	[InlineData("hybrid")]
	public void BundleAssetAndSceneLoadWithTheirDependencyOnce(string source)
	{
		// The server keeps the bundles under /assetbundles/<platform>/<build>.
		string remoteUrl = "http://" + ServicesConfig.inst.Host + ":" + ServicesConfig.inst.Port + "/assetbundles/google/1";
		MonoBehaviour engine = AssetBundleManager.GetInstance();
		// Picks the loader by source. The remote and hybrid loaders read from remoteUrl, and the
		// local one takes no URL.
		IAssetBundleManager manager = source == "local" ? new LocalAssetBundleManager(engine)
			: source == "remote" ? (IAssetBundleManager)new RemoteAssetBundleManager(engine, remoteUrl, false)
			: new HybridAssetBundleManager(engine, remoteUrl, false);

		ILoadResult init = null;
		manager.Init(new string[0], result => { init = result; });
		RunUntil(() => init != null);
		Assert.True(init.IsSuccess, init.ErrorMessage);
		// Init lists both bundles; world2 depends on shared, which the later steps rely on.
		Assert.Equal(new string[] { "shared", "world2" }, manager.GetAssetBundleNames());

		ILoadResult loaded = null;
		manager.LoadAssetBundle("world2", null, result => { loaded = result; });
		RunUntil(() => loaded != null);
		Assert.True(loaded.IsSuccess, loaded.ErrorMessage);

		// world2 brought its dependency along: asking for it again finds it loaded.
		ILoadResult again = null;
		manager.LoadAssetBundle("shared", null, result => { again = result; });
		// No wait here: the callback has already run inside the call, because shared came in with
		// world2.
		Assert.Equal("Already loaded", again.ErrorMessage);

		GameObject asset = null;
		// Also read without a wait, so the asset callback runs before LoadAsset returns.
		manager.LoadAsset<GameObject>("shared", "MapAtlas", null, (result, loadedAsset) => { asset = loadedAsset; });
		Assert.Equal("MapAtlas", asset.name);

		ILoadResult level = null;
		manager.LoadLevel("world2", "LevelSelect2", null, result => { level = result; });
		RunUntil(() => level != null);
		Assert.True(level.IsSuccess);
		Assert.Equal("LevelSelect2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// Only the remote loader is asked whether world2 was downloaded.
		if (source == "remote")
		{
			Assert.True(manager.CheckIfDownloaded("world2"));
		}
	}

	[Fact]
	public void AnalyticsEventsReachSwrveWithConvertedNamesAndValues()
	{
		SwrvePluginHelper swrve = SwrvePluginHelper.GetInstance();
		// The helper is a shared instance, so events and purchases left by earlier tests are
		// cleared first.
		swrve.Events.Clear();
		swrve.Purchases.Clear();
		AnalyticsGenericEventHelper analytics = AnalyticsGenericEventHelper.GetInstance();
		analytics.Init("TALRORA");
		analytics.AddPlugin(new SwrvePluginConverter(swrve.GetSwrveWrapper()));
		analytics.SetId("u1");

		analytics.Tutorial.StartTutorialEvent("Intro");
		analytics.SendCustomEvent(new CustomEventData { eventName = "level_up", eventPayload = new Dictionary<string, object> { { "level", 3 } } });
		analytics.UserData.SetUserDataReferrerId("Ad Net", "spring-1");
		PurchaseEventData purchase = new PurchaseEventData();
		purchase.storeType = PurchaseEventData.StoreType.GOOLGE;
		purchase.productId = "hard.currency.50";
		purchase.localCurrencyType = "USD";
		// Recorded rounded to two places: 2.125 shows as "2.13" in the purchase string.
		purchase.localCurrencyPrice = 2.125;
		purchase.rewardType = "gold";
		purchase.rewardAmount = 50;
		purchase.extraData = new Dictionary<string, object> { { "originalJson", "{}" }, { "signature", "sig" } };
		analytics.Payment.IapEvent(purchase);

		Assert.Equal("u1", swrve.UserId);
		// Tutorial start becomes the lower-case "pl.tutorial.intro.start" but keeps "Intro" as
		// tutorial_id.
		KeyValuePair<string, Dictionary<string, string>> tutorial = swrve.Events.Find(e => e.Key == "pl.tutorial.intro.start");
		Assert.Equal("Intro", tutorial.Value["tutorial_id"]);
		// Custom events take the prefix passed to Init, and the payload value 3 arrives as the
		// string "3".
		Assert.Equal("3", swrve.Events.Find(e => e.Key == "TALRORA.level_up").Value["level"]);
		// The referrer's space and hyphen come out as underscores, and its two parts are joined by
		// a dot.
		Assert.Equal("Ad_Net.spring_1", swrve.UserAttributes["swrve.referrer_id"]);
		Assert.Contains("google hard.currency.50 2.13 USD gold 50", swrve.Purchases);
	}
}
