// Stand-in for Facebook's Graph API behind the Facebook SDK stand-in: the users the players named (all friends of each other), app requests and posted stories.
using System.Collections.Generic;
using System.Net;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public partial class GameServer
    {
        private Dictionary<string, string> graphNames = new Dictionary<string, string>();
        // app requests and posts, in the order made: {"id","from","edge","to"?,"params"}
        private List<JObject> graphObjects = new List<JObject>();

        // graph/{id}                     PUT {"name":N}: a user the player named
        // graph/{id}/invitable_friends   GET: the other users who have not signed in to the game
        // graph/{id}/apprequests         POST {"message","title","to":[ids]}: kept for each invited user; no "to" invites every invitable friend
        // graph/{id}/{action}            POST {params}: a story or feed post, kept with its parameters
        private void Graph(HttpListenerContext context, string method, string[] path, string body)
        {
            if (path.Length < 2 || path.Length > 3)
            {
                Reply(context, 404, ErrorBody("UnknownError", "no graph route " + string.Join("/", path)));
                return;
            }
            // No access token is read here, so the id in the path alone picks the user; the Graph
            // API refuses these edges without a valid access token.
            string user = path[1];
            lock (stateLock)
            {
                if (path.Length == 2 && method == "PUT")
                {
                    JObject json = ParseObject(body);
                    JToken name = json == null ? null : json["name"];
                    if (name == null || name.Type != JTokenType.String)
                    {
                        Reply(context, 400, ErrorBody("InvalidBody", "expected {\"name\":N}"));
                        return;
                    }
                    graphNames[user] = (string)name;
                    Reply(context, 200, new JObject(new JProperty("id", user), new JProperty("name", (string)name)));
                    return;
                }
                if (path.Length != 3 || !graphNames.ContainsKey(user))
                {
                    Reply(context, 404, ErrorBody("UnknownUser", "no graph user " + user));
                    return;
                }
                if (method == "GET" && path[2] == "invitable_friends")
                {
                    JArray data = new JArray();
                    foreach (string id in Invitable(user))
                    {
                        // The picture URL points back at this server, where GET graph/{id}/picture
                        // has no route and answers 404, whereas a Graph API picture URL serves the
                        // image itself.
                        data.Add(new JObject(new JProperty("id", id), new JProperty("name", graphNames[id]),
                            new JProperty("picture", new JObject(new JProperty("data", new JObject(new JProperty("url", "http://127.0.0.1:" + port + "/graph/" + id + "/picture")))))));
                    }
                    Reply(context, 200, new JObject(new JProperty("data", data)));
                }
                else if (method == "POST" && path[2] == "apprequests")
                {
                    AppRequest(context, user, ParseObject(body));
                }
                else if (method == "POST")
                {
                    JObject post = Keep(user, path[2], ParseObject(body) ?? new JObject());
                    Reply(context, 200, new JObject(new JProperty("id", post["id"])));
                }
                else
                {
                    Reply(context, 404, ErrorBody("UnknownError", "no graph route " + method + " " + string.Join("/", path)));
                }
            }
        }

        private List<string> Invitable(string user)
        {
            List<string> invitable = new List<string>();
            foreach (string id in graphNames.Keys)
            {
                if (id != user && !socialNames.ContainsKey(id))
                {
                    invitable.Add(id);
                }
            }
            return invitable;
        }

        private void AppRequest(HttpListenerContext context, string user, JObject json)
        {
            JToken message = json == null ? null : json["message"];
            if (message == null || message.Type != JTokenType.String)
            {
                Reply(context, 400, ErrorBody("InvalidBody", "expected {\"message\":M,\"title\":T,\"to\":[ids]}"));
                return;
            }
            JArray to = json["to"] as JArray;
            if (to == null)
            {
                // the friend picker: every friend who does not play yet
                to = new JArray(Invitable(user).ToArray());
                if (to.Count == 0)
                {
                    Reply(context, 200, new JObject(new JProperty("cancelled", true)));
                    return;
                }
            }
            foreach (JToken id in to)
            {
                if (id.Type != JTokenType.String || !graphNames.ContainsKey((string)id) || (string)id == user)
                {
                    Reply(context, 404, ErrorBody("UnknownUser", "no friend " + id));
                    return;
                }
            }
            json.Remove("to");
            JObject request = Keep(user, "apprequests", json);
            request["to"] = to;
            Reply(context, 200, new JObject(new JProperty("request", request["id"]), new JProperty("to", to)));
        }

        private JObject Keep(string user, string edge, JObject parameters)
        {
            JObject kept = new JObject();
            kept["id"] = (graphObjects.Count + 1).ToString();
            kept["from"] = user;
            kept["edge"] = edge;
            kept["params"] = parameters;
            graphObjects.Add(kept);
            return kept;
        }
    }
}
