// Stand-in for the game's server: the data server's user data with revisions, the config artifact and purchase verification, kept in memory or in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public partial class GameServer
    {
        // billing: false = refuse every verification; only a test's own call sets it
        public bool AcceptPurchaseVerification;

        private int port;
        private HttpListener listener;
        private Thread thread;
        private object stateLock = new object();
        private Dictionary<string, UserRecord> users = new Dictionary<string, UserRecord>();
        private Dictionary<string, ArtifactRecord> artifacts = new Dictionary<string, ArtifactRecord>();

        public GameServer(int port)
        {
            this.port = port;
        }

        // folder: where users, friends and requests are kept between runs, shared by every server given it
        public GameServer(int port, string folder) : this(port)
        {
            this.folder = folder;
        }

        public void Start()
        {
            if (listener != null)
            {
                return;
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Name = "GameServer";
            thread.Start();
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            listener.Close();
            listener = null;
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join(2000);
            }
            thread = null;
        }

        /// <summary>
        /// Sets the config that GET artifact/{id}/config answers; json is the "config" value.
        /// </summary>
        public void SetArtifact(string id, string revision, string json)
        {
            ArtifactRecord record = new ArtifactRecord();
            record.Revision = revision;
            record.Config = JToken.Parse(json);
            lock (stateLock)
            {
                artifacts[id] = record;
            }
        }

        private void Serve()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch (Exception)
                {
                    // Stop closed the listener.
                    return;
                }
                try
                {
                    HandleKept(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[GameServer] " + e);
                    try
                    {
                        Reply(context, 500, null);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string method = request.HttpMethod;
            string[] raw = request.Url.AbsolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] path = new string[raw.Length];
            for (int i = 0; i < raw.Length; i++)
            {
                path[i] = Uri.UnescapeDataString(raw[i]);
            }
            string body = ReadBody(request);

            // The purchase verification URL comes from the framework; any path ending in /verify.
            if (path.Length > 0 && path[path.Length - 1] == "verify")
            {
                if (method == "PUT" || method == "POST")
                {
                    Verify(context, body);
                }
                else
                {
                    Reply(context, 405, null);
                }
                return;
            }

            // {base}/v2/games/{game}/users/{user} and the production form {base}/v2/users/{user}/{game}
            if (path.Length == 6 && path[0] == "datacubes" && path[1] == "v2" && path[2] == "games" && path[4] == "users")
            {
                UserData(context, method, path[3], path[5], body);
                return;
            }
            if (path.Length == 5 && path[0] == "datacubes" && path[1] == "v2" && path[2] == "users")
            {
                UserData(context, method, path[4], path[3], body);
                return;
            }

            if (path.Length == 3 && path[0] == "artifact" && path[2] == "config")
            {
                if (method == "GET")
                {
                    Artifact(context, path[1], request.QueryString["client_revision"]);
                }
                else
                {
                    Reply(context, 405, null);
                }
                return;
            }

            // {DeveloperAddress}/{platform}/{build}/{file}: the remote bundles are the shipped ones
            if (path.Length == 4 && path[0] == "assetbundles" && method == "GET")
            {
                string file = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "AssetBundles", path[1], path[3]);
                if (!File.Exists(file))
                {
                    Reply(context, 404, ErrorBody("UnknownError", "no bundle " + path[3]));
                    return;
                }
                byte[] bytes = File.ReadAllBytes(file);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                return;
            }

            if (path.Length > 0 && path[0] == "graph")
            {
                Graph(context, method, path, body);
                return;
            }

            // the game's connection check
            if (path.Length == 1 && path[0] == "probe" && method == "GET")
            {
                Reply(context, 200, null);
                return;
            }

            if (path.Length > 0 && path[0] == "pplsdk")
            {
                Social(context, method, path, body);
                return;
            }

            Reply(context, 404, ErrorBody("UnknownError", "no route for " + method + " " + request.Url.AbsolutePath));
        }

        private void UserData(HttpListenerContext context, string method, string game, string user, string body)
        {
            lock (stateLock)
            {
                UserRecord record;
                users.TryGetValue(game + "/" + user, out record);
                if (method == "GET")
                {
                    // A user the server has never seen has no data yet, at revision 0.
                    Reply(context, 200, RecordJson(game, user, record));
                }
                else if (method == "PUT")
                {
                    PutOperations(context, game, user, record, body);
                }
                else
                {
                    Reply(context, 405, null);
                }
            }
        }

        // Body: {"operations":[{"key":K,"value":V,"scope":"private"|"public"}, {"key":K,"value":null}],"revision":N}
        private void PutOperations(HttpListenerContext context, string game, string user, UserRecord record, string body)
        {
            JObject put = ParseObject(body);
            JArray operations = put == null ? null : put["operations"] as JArray;
            JToken revisionToken = put == null ? null : put["revision"];
            if (operations == null || revisionToken == null || revisionToken.Type != JTokenType.Integer)
            {
                Dictionary<string, string> problem = new Dictionary<string, string>();
                problem.Add("body", "expected {\"operations\":[...],\"revision\":N}");
                Reply(context, 400, InvalidOperationBody(problem));
                return;
            }

            int current = record == null ? 0 : record.Revision;
            if ((int)revisionToken != current)
            {
                // The client merges the data sent here and takes its revision.
                JObject stale = RecordJson(game, user, record);
                stale["error"] = "StaleRevision";
                Reply(context, 409, stale);
                return;
            }

            Dictionary<string, string> invalid = new Dictionary<string, string>();
            for (int i = 0; i < operations.Count; i++)
            {
                JObject op = operations[i] as JObject;
                JToken key = op == null ? null : op["key"];
                JToken scope = op == null ? null : op["scope"];
                if (key == null || key.Type != JTokenType.String || string.IsNullOrEmpty((string)key))
                {
                    invalid.Add(i.ToString(), "operation needs a key");
                }
                else if (scope != null && (string)scope != "private" && (string)scope != "public")
                {
                    invalid.Add((string)key, "unknown scope " + scope.ToString(Formatting.None));
                }
            }
            if (invalid.Count > 0)
            {
                Reply(context, 400, InvalidOperationBody(invalid));
                return;
            }

            if (record == null)
            {
                record = new UserRecord();
                users.Add(game + "/" + user, record);
            }
            foreach (JObject op in operations)
            {
                string key = (string)op["key"];
                JToken value = op["value"];
                JToken scope = op["scope"];
                if (value == null || value.Type == JTokenType.Null)
                {
                    record.Values.Remove(key);
                    record.PublicKeys.Remove(key);
                    continue;
                }
                record.Values[key] = value.DeepClone();
                if (scope != null && (string)scope == "public")
                {
                    record.PublicKeys.Add(key);
                }
                else if (scope != null)
                {
                    record.PublicKeys.Remove(key);
                }
            }
            record.Revision++;
            Reply(context, 200, RecordJson(game, user, record));
        }

        // The shape DataResponse reads: id, game, revision and data.public_data / data.private_data.
        private JObject RecordJson(string game, string user, UserRecord record)
        {
            JObject publicData = new JObject();
            JObject privateData = new JObject();
            if (record != null)
            {
                foreach (KeyValuePair<string, JToken> pair in record.Values)
                {
                    JObject target = record.PublicKeys.Contains(pair.Key) ? publicData : privateData;
                    target[pair.Key] = pair.Value.DeepClone();
                }
            }
            JObject data = new JObject();
            data["public_data"] = publicData;
            data["private_data"] = privateData;

            JObject json = new JObject();
            json["id"] = user;
            json["game"] = game;
            json["revision"] = record == null ? 0 : record.Revision;
            json["data"] = data;
            return json;
        }

        private JObject InvalidOperationBody(Dictionary<string, string> problems)
        {
            JObject json = new JObject();
            json["error"] = "InvalidOperation";
            json["operation"] = JObject.FromObject(problems);
            return json;
        }

        private JObject ErrorBody(string error, string message)
        {
            JObject json = new JObject();
            json["error"] = error;
            json["errorBody"] = message;
            return json;
        }

        private void Artifact(HttpListenerContext context, string id, string clientRevision)
        {
            ArtifactRecord record;
            lock (stateLock)
            {
                artifacts.TryGetValue(id, out record);
            }
            if (record == null)
            {
                Reply(context, 404, ErrorBody("UnknownError", "no artifact " + id));
                return;
            }
            if (clientRevision == record.Revision)
            {
                Reply(context, 304, null);
                return;
            }
            JObject json = new JObject();
            json["revision"] = record.Revision;
            json["config"] = record.Config.DeepClone();
            Reply(context, 200, json);
        }

        // Body: {"signedRequest":"..."}
        private void Verify(HttpListenerContext context, string body)
        {
            string signedRequest = null;
            JObject json = ParseObject(body);
            JToken token = json == null ? null : json["signedRequest"];
            if (token != null && token.Type == JTokenType.String)
            {
                signedRequest = (string)token;
            }
            JObject answer = new JObject();
            if (string.IsNullOrEmpty(signedRequest))
            {
                answer["verified"] = false;
                answer["error"] = "signedRequest missing";
                Reply(context, 400, answer);
                return;
            }
            bool accepted = AcceptPurchaseVerification;
            answer["verified"] = accepted;
            if (!accepted)
            {
                answer["error"] = "purchase not verified";
            }
            Reply(context, accepted ? 200 : 403, answer);
        }

        private static string ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return string.Empty;
            }
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static JObject ParseObject(string body)
        {
            try
            {
                return JObject.Parse(body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static void Reply(HttpListenerContext context, int status, JObject json)
        {
            HttpListenerResponse response = context.Response;
            response.StatusCode = status;
            if (json == null)
            {
                response.ContentLength64 = 0;
                response.Close();
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private class UserRecord
        {
            public int Revision;
            public Dictionary<string, JToken> Values = new Dictionary<string, JToken>();
            public HashSet<string> PublicKeys = new HashSet<string>();
        }

        private class ArtifactRecord
        {
            public string Revision;
            public JToken Config;
        }
    }
}
