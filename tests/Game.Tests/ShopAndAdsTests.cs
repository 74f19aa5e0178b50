using System.Net.Http;
using System.Text;
using NorneRel;
using NorneRel.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The connection check, the ads and the gold balance through the game's own classes, against the server stand-in.
public class ShopAndAdsTests : ServerTestBase
{
	public ShopAndAdsTests() : base(false)
	{
		bool? started = null;
		PPLSDK.Init("game", "secret", "1.0", success => { started = success; }, null);
		RunUntil(() => started.HasValue);
	}

	// The account's record on the server, as another device sees it.
	static string UserUrl()
	{
		return ServicesConfig.inst.GetURL(ServicesConfigData.Server.Datacubes) + "/v2/users/" + PPLSDK.BackendHandler.GetUserID() + "/" + ServicesConfig.inst.GameName;
	}

	static JObject ServerRecord(HttpClient http)
	{
		return JObject.Parse(http.GetStringAsync(UserUrl()).Result);
	}

	[Fact]
	public void ConnectionCheckReachesTheConfiguredServer()
	{
		// The servers run on a free port, not the one in the settings file.
		InternetChecker checker = new GameObject("checker").AddComponent<InternetChecker>();
		checker.CheckInternet();
		RunUntil(() => checker.ConnectivityStatus != InternetStatus.Checking);
		Assert.Equal(InternetStatus.Connected, checker.ConnectivityStatus);

		server.Stop();
		checker.CheckInternet();
		RunUntil(() => checker.ConnectivityStatus != InternetStatus.Checking);
		Assert.Equal(InternetStatus.BadInternet, checker.ConnectivityStatus);
	}

	[Fact]
	public void RewardedVideoEndsAfterItsStartIsLogged()
	{
		new StandardEventWrapper();
		TALRORAChartBoostController ads = new GameObject("ads").AddComponent<TALRORAChartBoostController>();
		int hearts = 0;
		// As HeartRefillPopup does: the end of the ad is logged, then the heart is given.
		ads.SetupCompleteVideoCallBack(location => { StandardEventWrapper.GetInstance().MarketingAdsPresentComplete("chartboost"); hearts++; });
		ads.ShowVideoAds(JNCCBLocation.HeartRefillVideo);
		Assert.True(ads.IsShowingImpression);
		RunUntil(() => hearts == 1);
		Assert.False(ads.IsShowingImpression);
	}

	[Fact]
	public void StaleRevisionMergeStandsOnServerAndInTheBalance()
	{
		DataCenter center = (DataCenter)Services.GetService<IDataCenter>();
		PPLSDK.GoldStore.GiveGold(1000);
		RunUntil(() => center.GetOperationCount() == 0);

		// Another device raises the balance to 3000 meanwhile.
		HttpClient http = new HttpClient();
		int revision = (int)ServerRecord(http)["revision"];
		string put = "{\"operations\":[{\"key\":\"GoldData-Gold\",\"value\":\"3000\"}],\"revision\":" + revision + "}";
		Assert.True(http.PutAsync(UserUrl(), new StringContent(put, Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);

		int pushes = 0;
		center.OnPushFinishEvent += success => { pushes++; };
		PPLSDK.GoldStore.GiveGold(1000);
		RunUntil(() => pushes == 1);
		Assert.Equal(3000, PPLSDK.GoldStore.GetGoldLeft());

		// The next automatic push leaves the merged balance in place.
		center.Push();
		RunUntil(() => pushes == 2);
		Assert.Equal("3000", (string)ServerRecord(http)["data"]["private_data"]["GoldData-Gold"]);
		Assert.Equal(3000, PPLSDK.GoldStore.GetGoldLeft());
	}
}
