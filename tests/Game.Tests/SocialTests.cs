using System.Collections.Generic;
using System.IO;
using NorneRel;
using NorneRel.Request;
using StubServer;
using Xunit;

// Two users who meet through the server stand-in's folder: each "run" is a new server on that folder.
public class SocialTests : ServerTestBase
{
	string serverFolder;

	public SocialTests() : base(false)
	{
		// Every run shares this folder, which is how requests and progress outlive a server
		// restart.
		serverFolder = Path.Combine(dataPath, "server");
		// Stops the server the base class made and replaces it with one on serverFolder.
		NextRun();
		FB.GraphUrl = "http://127.0.0.1:" + ServicesConfig.inst.Port + "/graph/";
		FB.LocalUserId = FB.LocalUserName = "bob";
		// Null means "no callback yet"; the constructor waits for either result but asserts
		// neither.
		bool? started = null;
		PPLSDK.Init("game", "secret", "1.0", success => { started = success; }, null);
		RunUntil(() => started.HasValue);
	}

	public override void Dispose()
	{
		FB.GraphUrl = null;
		FB.Logout();
		FB.LocalUserId = FB.LocalUserName = "local-user";
		base.Dispose();
	}

	void NextRun()
	{
		server.Stop();
		server = new GameServer(ServicesConfig.inst.Port, serverFolder);
		server.Start();
	}

	static void SignIn(string id)
	{
		// Logging out first makes the next Login run for the new id, not the previous user.
		if (PPLSDK.IsLoggedIn)
		{
			PPLSDK.Logout();
		}
		FB.LocalUserId = FB.LocalUserName = id;
		// as the SDK starts on the user's device
		FB.Init(delegate { });
		bool? signedIn = null;
		PPLSDK.Login(success => { signedIn = success; });
		RunUntil(() => signedIn.HasValue);
		// RunUntil returned only once the callback set a value, so Value is safe to read here.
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
	public void RequestsSentAndAskedInOneRunAreAcceptedByTheFriendInTheNext()
	{
		SignIn("bob");
		NextRun();
		SignIn("ann");
		string[] sent = null;
		PPLSDK.RequestCenter.SendToFriend(RequestData.ItemType.Heart, (success, ids) => { sent = ids; }, 0, new[] { "bob" });
		RunUntil(() => sent != null);
		string[] asked = null;
		CYROTO.RequestCenter.AskFromFriend(RequestData.ItemType.MapPiece, (success, ids) => { asked = ids; }, 10001);
		RunUntil(() => asked != null);

		// The message centre accepts what was sent, then answers the asks.
		NextRun();
		SignIn("bob");
		List<RequestData> messages = Messages();
		RequestData heart = messages.Find(m => m.actionType == RequestData.RequestActionType.Send);
		RequestData ask = messages.Find(m => m.actionType == RequestData.RequestActionType.Ask);
		// Bob's centre holds both of ann's requests: the heart she sent and the map-piece ask.
		Assert.Equal(2, messages.Count);
		Assert.Equal("ann", heart.fromSocialId);
		Assert.Equal(10001, ask.levelId);
		string[] accepted = null;
		PPLSDK.RequestCenter.AcceptSendRequest(new List<RequestData> { heart }, (success, ids) => { accepted = ids; });
		RunUntil(() => accepted != null);
		// The ids the accept returns match the ids SendToFriend returned in ann's run.
		Assert.Equal(sent, accepted);
		string[] answered = null;
		PPLSDK.RequestCenter.AcceptAskRequest(new List<RequestData> { ask }, (success, ids) => { answered = ids; });
		RunUntil(() => answered != null);
		// Once both requests are accepted, bob's message list is empty.
		Assert.Empty(Messages());

		NextRun();
		SignIn("ann");
		// Ann's single message is bob's answer, whose id came back from AcceptAskRequest.
		RequestData piece = Assert.Single(Messages());
		Assert.Equal(answered[0], piece.id);
		Assert.Equal(RequestData.ItemType.MapPiece, piece.itemType);
		Assert.Equal("bob", piece.fromSocialId);
	}

	[Fact]
	public void FriendsAreOnTheFurthestNodeTheirProgressReached()
	{
		SignIn("ann");
		PPLSDK.PlayerProgressStore.SaveProgress(new PlayerProgress(), 10002);
		SignIn("bob");
		FriendProgressHandler.GetInstance().Initialize();
		// Ann saved progress at 10002, so she is the only friend reported on that node.
		FriendProgress ann = Assert.Single(FriendProgressHandler.GetInstance().Controller.GetFriendProgress(1, 12, new[] { 10002 }));
		Assert.Equal(10002, ann.LevelId);
		Assert.Equal(new[] { "ann" }, ann.FriendSocialIds);
	}

	[Fact]
	public void GuestGoldGoesIntoTheAccountAtTheFirstSignInOnly()
	{
		GoldStore.GiveGold(120);
		SignIn("ann");
		Assert.Equal(120, GoldStore.GetGoldLeft());
		PPLSDK.Logout();
		GoldStore.GiveGold(500);
		SignIn("ann");
		// The 500 given while logged out is not added at the second sign-in; the balance stays
		// 120.
		Assert.Equal(120, GoldStore.GetGoldLeft());
	}

	// Without a full birthday (none, or the Graph API's month and day alone) the login event,
	// identity and gender are still sent, with no age.
	[Theory]
	[InlineData(null)]
	[InlineData("04/12")]
	public void SignInWithoutAFullBirthdaySendsTheLoginEventWithNoAge(string birthday)
	{
		SignIn("ann");
		new StandardEventWrapper();
		SwrvePluginHelper swrve = SwrvePluginHelper.GetInstance();
		swrve.Events.Clear();
		swrve.UserAttributes.Clear();
		// Kept so the finally block restores the stub's profile for later tests even if the wait
		// throws.
		object fullBirthday = FB.LocalUserProfile["birthday"];
		FB.LocalUserProfile.Remove("birthday");
		if (birthday != null)
		{
			FB.LocalUserProfile["birthday"] = birthday;
		}
		try
		{
			StandardEventWrapper.GetInstance().LoginEvent();
			RunUntil(() => swrve.Events.Exists(e => e.Key == "pl.social.facebook.login"));
		}
		finally
		{
			FB.LocalUserProfile["birthday"] = fullBirthday;
		}
		Assert.Equal("ann", swrve.UserAttributes["identifiers.facebook_id"]);
		Assert.Equal("female", swrve.UserAttributes["gender"]);
		Assert.False(swrve.UserAttributes.ContainsKey("age"));
	}

	[Fact]
	public void InviteGoesToTheFriendsWhoDoNotPlayYet()
	{
		SignIn("ann");
		// Bob is ann's only friend returned as invitable here.
		Assert.Equal("bob", Assert.Single(PPLSDK.FriendStore.GetInvitableFriendList()).Name);
		string[] invited = null;
		PPLSDK.SocialHelper.Invite("Let's play", null, (success, id, to) => { invited = to; }, "Invite");
		RunUntil(() => invited != null);
		Assert.Equal(new[] { "bob" }, invited);
	}
}
