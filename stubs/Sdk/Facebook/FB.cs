// Stand-in for the Facebook SDK's FB: signs in the local user the player names; Graph API calls are logged, "me" is answered from what is known of that user, other paths and app requests go to the Graph API stand-in.
using System;
using System.Collections.Generic;
using System.Text;
using Facebook;
using Newtonsoft.Json;
using UnityEngine;

public static class FB
{
	// The local user, set by the player from its settings.
	public static string LocalUserId = "local-user";
	public static string LocalUserName = "local-user";
	// The local user's profile fields besides id and name; birthday in the Graph API's MM/dd/yyyy form.
	public static Dictionary<string, object> LocalUserProfile = new Dictionary<string, object>()
	{
		{ "first_name", "Local" }, { "last_name", "User" }, { "birthday", "04/12/1990" }, { "gender", "female" }, { "locale", "en_US" }, { "timezone", 0 }
	};
	// The Graph API stand-in ("http://127.0.0.1:PORT/graph/"), set by the player; none: only "me" is answered.
	public static string GraphUrl;

	static System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

	static List<Action> pendingAnswers = new List<Action>();

	public static bool IsLoggedIn { get; private set; }

	public static string UserId { get; private set; }

	// The local user is known to the Graph API from the start, signed in or not.
	public static void Init(InitDelegate onInitComplete)
	{
		Dictionary<string, object> user = new Dictionary<string, object>();
		user.Add("name", LocalUserName);
		graph("PUT", LocalUserId, user);
		later(delegate { onInitComplete(); });
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		Debug.Log("FB: login of " + LocalUserId + " (" + scope + ")");
		IsLoggedIn = true;
		UserId = LocalUserId;
		Dictionary<string, object> answer = new Dictionary<string, object>();
		answer.Add("is_logged_in", true);
		answer.Add("user_id", UserId);
		answerLater(callback, new FBResult(JsonConvert.SerializeObject(answer), null));
	}

	public static void Logout()
	{
		Debug.Log("FB: logout");
		IsLoggedIn = false;
		UserId = "";
	}

	// "me" is known here: its id and the asked fields its profile holds; other paths of "me" go to the Graph API stand-in.
	public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData)
	{
		Debug.Log("FB: API " + method + " " + query + (formData == null ? "" : " " + JsonConvert.SerializeObject(formData)));
		if (!IsLoggedIn)
		{
			answerLater(callback, new FBResult("", "not logged in"));
			return;
		}
		Dictionary<string, object> answer = new Dictionary<string, object>();
		string path = query.TrimStart('/');
		int fieldsAt = path.IndexOf("fields=");
		List<string> fields = new List<string>(fieldsAt < 0 ? new string[] { "id", "name" } : path.Substring(fieldsAt + 7).Split('&')[0].Split(','));
		if (path.StartsWith("me/"))
		{
			answerLater(callback, graph(method.ToString(), UserId + path.Substring(2), formData));
			return;
		}
		if (path == "me" || path.StartsWith("me?"))
		{
			answer.Add("id", UserId);
			if (fields.Contains("name"))
				answer.Add("name", LocalUserName);
			foreach (string field in fields)
				if (LocalUserProfile.ContainsKey(field))
					answer.Add(field, LocalUserProfile[field]);
		}
		answerLater(callback, new FBResult(JsonConvert.SerializeObject(answer), null));
	}

	// The request dialog: to null lets the user pick among the friends who do not play yet.
	public static void AppRequest(string message, string[] to, string title, FacebookDelegate callback)
	{
		Debug.Log("FB: app request \"" + message + "\" to " + (to == null ? "friends picked in the dialog" : string.Join(", ", to)));
		if (!IsLoggedIn)
		{
			answerLater(callback, new FBResult("", "not logged in"));
			return;
		}
		Dictionary<string, object> request = new Dictionary<string, object>();
		request.Add("message", message);
		request.Add("title", title);
		if (to != null)
			request.Add("to", to);
		answerLater(callback, graph("POST", UserId + "/apprequests", request));
	}

	static FBResult graph(string method, string path, object body)
	{
		if (GraphUrl == null)
			return new FBResult("", "no Graph API");
		System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod(method), GraphUrl + path);
		if (body != null)
			request.Content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
		System.Net.Http.HttpResponseMessage response = http.SendAsync(request).Result;
		string text = response.Content.ReadAsStringAsync().Result;
		return response.IsSuccessStatusCode ? new FBResult(text, null) : new FBResult("", text);
	}

	static void answerLater(FacebookDelegate callback, FBResult result)
	{
		if (callback != null)
			later(delegate { callback(result); });
	}

	// The SDK answers in a later frame, through a Unity message: an exception in a callback is logged, not thrown to the caller.
	static void later(Action answer)
	{
		if (pendingAnswers.Count == 0)
			Engine.FrameStarted += deliver;
		pendingAnswers.Add(answer);
	}

	static void deliver()
	{
		Engine.FrameStarted -= deliver;
		List<Action> answers = new List<Action>(pendingAnswers);
		pendingAnswers.Clear();
		foreach (Action answer in answers)
		{
			try
			{
				answer();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}
	}
}
