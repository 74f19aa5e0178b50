// Stand-in for the game's server storage: the state of the servers given one folder, read before and written after each request, so runs one after another or side by side share it.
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
        private const string StateFile = "server.json";

        private string folder;
        // The data of users nobody named (a guest's, whose id every device shares) stays with this server.
        private Dictionary<string, UserRecord> unnamedUsers = new Dictionary<string, UserRecord>();

        // Another server holding the file waits for this one to finish its request.
        private void HandleKept(HttpListenerContext context)
        {
            if (folder == null)
            {
                Handle(context);
                return;
            }
            Directory.CreateDirectory(folder);
            using (FileStream file = OpenState())
            {
                lock (stateLock)
                {
                    string before = new StreamReader(file, Encoding.UTF8).ReadToEnd();
                    Load(before.Length == 0 ? new JObject() : JObject.Parse(before));
                    Handle(context);
                    string after = Save().ToString(Formatting.Indented);
                    if (after != before)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(after);
                        file.SetLength(0);
                        file.Write(bytes, 0, bytes.Length);
                    }
                }
            }
        }

        private FileStream OpenState()
        {
            string path = Path.Combine(folder, StateFile);
            for (int tries = 0; ; tries++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    if (tries == 500)
                    {
                        throw;
                    }
                    Thread.Sleep(10);
                }
            }
        }

        private void Load(JObject state)
        {
            users = Read(state, "users", new Dictionary<string, UserRecord>());
            foreach (KeyValuePair<string, UserRecord> pair in unnamedUsers)
            {
                users[pair.Key] = pair.Value;
            }
            socialIds = Read(state, "socialIds", new List<string>());
            socialNames = Read(state, "socialNames", new Dictionary<string, string>());
            socialLevels = Read(state, "socialLevels", new Dictionary<string, int>());
            socialRequests = Read(state, "socialRequests", new List<JObject>());
            nextRequestId = Read(state, "nextRequestId", 1);
            graphNames = Read(state, "graphNames", new Dictionary<string, string>());
            graphObjects = Read(state, "graphObjects", new List<JObject>());
        }

        private JObject Save()
        {
            JObject state = new JObject();
            Dictionary<string, UserRecord> named = new Dictionary<string, UserRecord>();
            unnamedUsers.Clear();
            foreach (KeyValuePair<string, UserRecord> pair in users)
            {
                string user = pair.Key.Substring(pair.Key.IndexOf('/') + 1);
                Dictionary<string, UserRecord> kept = graphNames.ContainsKey(user) || socialNames.ContainsKey(user) ? named : unnamedUsers;
                kept.Add(pair.Key, pair.Value);
            }
            state["users"] = JToken.FromObject(named);
            state["socialIds"] = JToken.FromObject(socialIds);
            state["socialNames"] = JToken.FromObject(socialNames);
            state["socialLevels"] = JToken.FromObject(socialLevels);
            state["socialRequests"] = JToken.FromObject(socialRequests);
            state["nextRequestId"] = nextRequestId;
            state["graphNames"] = JToken.FromObject(graphNames);
            state["graphObjects"] = JToken.FromObject(graphObjects);
            return state;
        }

        private static T Read<T>(JObject state, string key, T empty)
        {
            JToken token = state[key];
            return token == null ? empty : token.ToObject<T>();
        }
    }
}
