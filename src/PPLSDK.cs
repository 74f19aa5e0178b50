using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using NorneRel;
using NorneRel.Account;
using NorneRel.Analytics;
using NorneRel.Data;
using NorneRel.Utilities.Mono;

/// <summary>
/// The publisher SDK, also known as CYROTO. It signs the player in through Facebook, runs the
/// framework's backend handler and data center for the player's account, and keeps the gold
/// store, gifts, friends and requests. Until a social sign-in the account is the local one,
/// "NoId".
/// </summary>
public partial class PPLSDK
{
	private const string LOCAL_ACCOUNT_ID = "NoId";
	private const string LOGGED_IN_KEY = "PPLSDK.LoggedIn";
	private const string GUEST_CARRIED_KEY = "PPLSDK.GuestCarried";

	private static MonoUtility engine;
	private static string gameId;
	private static string gameSecret;
	private static string gameVersion;
	private static string loginScope = string.Empty;
	private static NorneRel.BackendHandler backendHandler;
	private static DataCenter dataCenter;
	private static Account account;
	private static string socialName = string.Empty;

	/// <summary>
	/// Raised when a call to a server starts and when it comes back successfully.
	/// </summary>
	public static event RequestNotification ServerCallStarted;
	public static event RequestNotification ServerCallEnded;

	public static NorneRel.BackendHandler BackendHandler
	{
		get { return backendHandler; }
	}

	public static GiftManager GiftManager { get; private set; }

	public static bool IsLoggedIn
	{
		get { return account != null && account.LogStatus == LoginType.OnlineSocial; }
	}

	public static string SocialUserId
	{
		get { return IsLoggedIn ? account.AccountId : string.Empty; }
	}

	public static string SocialName
	{
		get { return IsLoggedIn ? socialName : string.Empty; }
	}

	/// <summary>
	/// The SDK backend's address, e.g. http://127.0.0.1:18080.
	/// </summary>
	public static string HostName
	{
		get { return "http://" + ServicesConfig.inst.Host + ":" + ServicesConfig.inst.Port; }
	}

	/// <summary>
	/// Starts the SDK and calls back once the player's account is loaded from the server. A player
	/// who signed in on an earlier run is signed in again first.
	/// </summary>
	public static void Init(string gameId, string gameSecret, string gameVersion, Action<bool> callback, string[] permissions)
	{
		PPLSDK.gameId = gameId;
		PPLSDK.gameSecret = gameSecret;
		PPLSDK.gameVersion = gameVersion;
		loginScope = permissions == null ? string.Empty : string.Join(",", permissions);

		Services.SetService<IAnalyticsManager>(AnalyticsCenter.getInstance());

		FB.Init(delegate
		{
			if (PlayerPrefs.GetInt(LOGGED_IN_KEY, 0) == 1)
			{
				Login(delegate(bool success)
				{
					// A failed sign-in has already fallen back to the local account.
					callback(success);
				});
			}
			else
			{
				startAccount(LOCAL_ACCOUNT_ID, LoginType.Offline, null, callback);
			}
		});
	}

	/// <summary>
	/// Signs in through Facebook, tells the SDK backend who the player is, loads the friends and
	/// switches to the player's account; the first sign-in on this device carries the local
	/// account's data into it. On failure the local account is used.
	/// </summary>
	public static void Login(Action<bool> callback)
	{
		FB.Login(loginScope, delegate(FBResult result)
		{
			if (result.Error != null || !FB.IsLoggedIn)
			{
				Debug.LogWarning("[PPLSDK] Login failed: " + result.Error);
				startAccount(LOCAL_ACCOUNT_ID, LoginType.Offline, null, delegate(bool started) { callback(false); });
				return;
			}
			string userId = FB.UserId;
			FB.API("me?fields=id,name", HttpMethod.GET, delegate(FBResult me)
			{
				socialName = me.Error == null ? readName(me.Text) : string.Empty;
				string carryFrom = PlayerPrefs.GetInt(GUEST_CARRIED_KEY, 0) == 0 ? LOCAL_ACCOUNT_ID : null;
				startAccount(userId, LoginType.OnlineSocial, carryFrom, delegate(bool started)
				{
					callServer("users/{0}", "{\"name\":" + JsonFx.Json.JsonWriter.Serialize(socialName) + "}", IWWW2_HttpMethod.PUT, delegate(bool registered, string body)
					{
						if (!registered)
						{
							Debug.LogWarning("[PPLSDK] The SDK backend did not take the sign-in: " + body);
							Logout();
							callback(false);
							return;
						}
						PlayerPrefs.SetInt(LOGGED_IN_KEY, 1);
						if (carryFrom != null)
						{
							// the data carried in is the account's from now on
							PlayerPrefs.SetInt(GUEST_CARRIED_KEY, 1);
							PushAccount();
						}
						FriendStore.Load(delegate(bool loaded) { callback(true); });
					});
				});
			}, null);
		});
	}

	public static void Logout()
	{
		FB.Logout();
		PlayerPrefs.SetInt(LOGGED_IN_KEY, 0);
		socialName = string.Empty;
		FriendStore.Clear();
		startAccount(LOCAL_ACCOUNT_ID, LoginType.Offline, null, null);
	}

	public static void SendFeedbackViaEmail(string email, string subject)
	{
		Application.OpenURL("mailto:" + email + "?subject=" + WWW.EscapeURL(subject));
	}

	private static string readName(string meJson)
	{
		Dictionary<string, object> me = JsonFx.Json.JsonReader.Deserialize(meJson) as Dictionary<string, object>;
		if (me == null || !me.ContainsKey("name") || me["name"] == null)
		{
			return string.Empty;
		}
		return me["name"].ToString();
	}

	/// <summary>
	/// Builds the backend handler and data center for an account, starts its gold and gifts, and
	/// pulls its data, into which the data of the account transferFromId (if any) is carried. done
	/// gets whether the pull worked.
	/// </summary>
	private static void startAccount(string accountId, LoginType loginType, string transferFromId, Action<bool> done)
	{
		// The old account's requests and timers stop with its engine object.
		if (dataCenter != null)
		{
			dataCenter.Dispose();
		}
		if (engine != null)
		{
			UnityEngine.Object.Destroy(engine.gameObject);
		}
		GameObject owner = new GameObject("PPLSDK");
		UnityEngine.Object.DontDestroyOnLoad(owner);
		engine = owner.AddComponent<MonoUtility>();

		backendHandler = new NorneRel.BackendHandler();
		backendHandler.Init(engine, gameId, gameSecret, gameVersion, accountId);
		backendHandler.RequestStarted += delegate(string url, string method)
		{
			if (ServerCallStarted != null)
			{
				ServerCallStarted(url, method);
			}
		};
		backendHandler.RequestStopped += delegate(string url, string method)
		{
			if (ServerCallEnded != null)
			{
				ServerCallEnded(url, method);
			}
		};

		account = new Account(accountId, loginType);
		Services.SetService<IAccountManager>(account);

		DataCenter center = new DataCenter();
		dataCenter = center;
		center.Initialize().WithSyncController(new SyncController(new DataStorage(accountId), backendHandler)).WithMonoEngine(engine);
		Services.SetService<IDataCenter>(center);

		GoldStore.StartAccount(backendHandler);
		GiftManager = new GiftManager(accountId);

		// A push asked for while one is on its way waits for it.
		center.OnPushFinishEvent += delegate(bool success)
		{
			if (success && center.GetOperationCount() > 0)
			{
				center.Push();
			}
		};

		Action<bool> pulled = null;
		pulled = delegate(bool success)
		{
			center.OnPullFinishEvent -= pulled;
			GoldStore.AccountPulled(success);
			if (done != null)
			{
				done(success);
			}
		};
		center.OnPullFinishEvent += pulled;
		center.ProcessInit(true);
		// after the modules have loaded, while the pull is on its way
		if (transferFromId != null)
		{
			center.Transfer(transferFromId);
		}
	}

	/// <summary>
	/// Pushes the account's data to the server now rather than at the next interval.
	/// </summary>
	internal static void PushAccount()
	{
		if (dataCenter != null)
		{
			dataCenter.Push();
		}
	}

	/// <summary>
	/// A call to the SDK backend; "{0}" in the path becomes the account id, e.g. "users/{0}/friends".
	/// done gets whether it worked and the answer's body.
	/// </summary>
	internal static void callServer(string path, string body, IWWW2_HttpMethod method, Action<bool, string> done)
	{
		backendHandler.MakeBackendRequest(HostName + "/pplsdk/" + path, delegate(BackendResult result)
		{
			done(result.Success, result.Body);
		}, body, method);
	}

	private class Account : IAccountManager
	{
		public Account(string accountId, LoginType logStatus)
		{
			AccountId = accountId;
			LogStatus = logStatus;
		}

		public string AccountId { get; private set; }
		public LoginType LogStatus { get; private set; }
	}
}

/// <summary>
/// The same SDK under its other name.
/// </summary>
public class CYROTO : PPLSDK
{
}
