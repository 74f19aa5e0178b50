// Stand-in for the publisher SDK's social backend: the users who signed in, their furthest level, and the requests (send or ask an item) between them.
using System;
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public partial class GameServer
    {
        // Signed-in users by social id, in the order they first signed in.
        private List<string> socialIds = new List<string>();
        private Dictionary<string, string> socialNames = new Dictionary<string, string>();
        private Dictionary<string, int> socialLevels = new Dictionary<string, int>();
        private List<JObject> socialRequests = new List<JObject>();
        private int nextRequestId = 1;

        // pplsdk/users/{id}                  PUT {"name":N}
        // pplsdk/users/{id}/level            PUT {"level":N}: the user's furthest node, which friends read
        // pplsdk/users/{id}/friends          GET: every other signed-in user
        // pplsdk/users/{id}/requests         GET: requests waiting for the user; POST {"to":[ids],"actionType","itemType","levelId"}
        // pplsdk/users/{id}/requests/accept  POST {"ids":[...]}: an accepted Ask sends the item back to the asker
        private void Social(HttpListenerContext context, string method, string[] path, string body)
        {
            if (path.Length < 3 || path[1] != "users")
            {
                Reply(context, 404, ErrorBody("UnknownError", "no social route " + string.Join("/", path)));
                return;
            }
            string user = path[2];
            string route = method + " " + string.Join("/", path, 3, path.Length - 3);
            lock (stateLock)
            {
                if (route == "PUT ")
                {
                    SignIn(context, user, body);
                    return;
                }
                if (!socialNames.ContainsKey(user))
                {
                    Reply(context, 404, ErrorBody("UnknownUser", "user " + user + " never signed in"));
                    return;
                }
                if (route == "PUT level")
                {
                    SetLevel(context, user, body);
                }
                else if (route == "GET friends")
                {
                    Friends(context, user);
                }
                else if (route == "GET requests")
                {
                    WaitingRequests(context, user);
                }
                else if (route == "POST requests")
                {
                    SendRequests(context, user, body);
                }
                else if (route == "POST requests/accept")
                {
                    AcceptRequests(context, user, body);
                }
                else
                {
                    Reply(context, 405, null);
                }
            }
        }

        private void SignIn(HttpListenerContext context, string user, string body)
        {
            JObject json = ParseObject(body);
            JToken name = json == null ? null : json["name"];
            if (name == null || name.Type != JTokenType.String)
            {
                Reply(context, 400, ErrorBody("InvalidBody", "expected {\"name\":N}"));
                return;
            }
            if (!socialNames.ContainsKey(user))
            {
                socialIds.Add(user);
            }
            socialNames[user] = (string)name;
            Reply(context, 200, UserJson(user));
        }

        private void SetLevel(HttpListenerContext context, string user, string body)
        {
            JObject json = ParseObject(body);
            JToken level = json == null ? null : json["level"];
            if (level == null || level.Type != JTokenType.Integer)
            {
                Reply(context, 400, ErrorBody("InvalidBody", "expected {\"level\":N}"));
                return;
            }
            socialLevels[user] = (int)level;
            Reply(context, 200, UserJson(user));
        }

        private void Friends(HttpListenerContext context, string user)
        {
            JArray friends = new JArray();
            foreach (string id in socialIds)
            {
                if (id != user)
                {
                    friends.Add(UserJson(id));
                }
            }
            JObject json = new JObject();
            json["friends"] = friends;
            Reply(context, 200, json);
        }

        private void WaitingRequests(HttpListenerContext context, string user)
        {
            JArray waiting = new JArray();
            foreach (JObject request in socialRequests)
            {
                if ((string)request["toSocialId"] == user)
                {
                    waiting.Add(request.DeepClone());
                }
            }
            JObject json = new JObject();
            json["requests"] = waiting;
            Reply(context, 200, json);
        }

        private void SendRequests(HttpListenerContext context, string user, string body)
        {
            JObject json = ParseObject(body);
            JArray to = json == null ? null : json["to"] as JArray;
            JToken actionType = json == null ? null : json["actionType"];
            JToken itemType = json == null ? null : json["itemType"];
            JToken levelId = json == null ? null : json["levelId"];
            if (to == null || to.Count == 0 || actionType == null || itemType == null
                || levelId == null || levelId.Type != JTokenType.Integer
                || ((string)actionType != "Send" && (string)actionType != "Ask"))
            {
                Reply(context, 400, ErrorBody("InvalidBody", "expected {\"to\":[ids],\"actionType\":\"Send\"|\"Ask\",\"itemType\":T,\"levelId\":N}"));
                return;
            }
            foreach (JToken id in to)
            {
                if (id.Type != JTokenType.String || !socialNames.ContainsKey((string)id) || (string)id == user)
                {
                    Reply(context, 404, ErrorBody("UnknownUser", "no friend " + id.ToString(Formatting.None)));
                    return;
                }
            }
            JArray ids = new JArray();
            foreach (JToken id in to)
            {
                ids.Add(AddRequest(user, (string)id, (string)actionType, (string)itemType, (int)levelId));
            }
            JObject answer = new JObject();
            answer["ids"] = ids;
            Reply(context, 200, answer);
        }

        private void AcceptRequests(HttpListenerContext context, string user, string body)
        {
            JObject json = ParseObject(body);
            JArray ids = json == null ? null : json["ids"] as JArray;
            if (ids == null || ids.Count == 0)
            {
                Reply(context, 400, ErrorBody("InvalidBody", "expected {\"ids\":[...]}"));
                return;
            }
            List<JObject> accepted = new List<JObject>();
            foreach (JToken id in ids)
            {
                JObject request = socialRequests.Find(r => (string)r["id"] == (string)id && (string)r["toSocialId"] == user);
                if (request == null)
                {
                    // Nothing is accepted when one id is not waiting for this user.
                    Reply(context, 404, ErrorBody("UnknownRequest", "no request " + id.ToString(Formatting.None) + " for " + user));
                    return;
                }
                accepted.Add(request);
            }
            JArray acceptedIds = new JArray();
            JArray sentIds = new JArray();
            foreach (JObject request in accepted)
            {
                socialRequests.Remove(request);
                acceptedIds.Add(request["id"]);
                if ((string)request["actionType"] == "Ask")
                {
                    sentIds.Add(AddRequest(user, (string)request["fromSocialId"], "Send", (string)request["itemType"], (int)request["levelId"]));
                }
            }
            JObject answer = new JObject();
            answer["accepted"] = acceptedIds;
            answer["sent"] = sentIds;
            Reply(context, 200, answer);
        }

        private string AddRequest(string from, string to, string actionType, string itemType, int levelId)
        {
            JObject request = new JObject();
            request["id"] = (nextRequestId++).ToString();
            request["fromSocialId"] = from;
            request["toSocialId"] = to;
            request["actionType"] = actionType;
            request["itemType"] = itemType;
            request["levelId"] = levelId;
            socialRequests.Add(request);
            return (string)request["id"];
        }

        private JObject UserJson(string id)
        {
            JObject json = new JObject();
            json["id"] = id;
            json["name"] = socialNames[id];
            int level;
            if (socialLevels.TryGetValue(id, out level))
            {
                json["level"] = level;
            }
            return json;
        }
    }
}
