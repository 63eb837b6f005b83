// Stand-in for the game's server: an HttpListener on 127.0.0.1 that answers every endpoint the game
// calls (form-encoded POST fields in, JSON out, each reply with "eof":true and "error":""). Users,
// purchases and the call log persist in server.json in its data folder; promotion, general, product
// and sale entries come from data.json beside it.
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class UserRecord
    {
        public int id;
        public string generateId;
        public string publicId;
        public string language;
        public string appVer;
        public string model;
        public string referrerType;
        public int coin;
        public int level;
        public int exp;
        public int bank;
        public int totalLogin;
        public string lastLoginDay;
        public long loginTime;
    }

    public class PurchaseRecord
    {
        public string generateId;
        public string productId;
        public string transactionId;
    }

    /// <summary>One received request: the endpoint (last path segment) and its form fields in order.</summary>
    public class Call
    {
        public string Endpoint;
        public DateTime Time;
        public List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

        /// <summary>The first value sent under key, or null.</summary>
        public string this[string key]
        {
            get { return Fields.Where(f => f.Key == key).Select(f => f.Value).FirstOrDefault(); }
        }
    }

    public class Server : IDisposable
    {
        class State
        {
            public List<UserRecord> Users = new List<UserRecord>();
            public List<PurchaseRecord> Purchases = new List<PurchaseRecord>();
            public List<Call> Log = new List<Call>();
        }

        // PurchaseStatus values of the game (JALNEDOR.Purchase.PurchaseStatus).
        const int StatusFailed = 0, StatusPurchased = 1, StatusConsumed = 4;

        readonly string statePath;
        readonly State state;
        readonly object sync = new object();
        HttpListener listener;
        Thread thread;

        public int Port { get; private set; }
        public string Address { get { return "http://127.0.0.1:" + Port + "/"; } }
        /// <summary>data.json: incentiveList, generalList, productList and saleList.</summary>
        public JObject Data { get; private set; }
        public List<UserRecord> Users { get { return state.Users; } }
        public List<PurchaseRecord> Purchases { get { return state.Purchases; } }
        /// <summary>A copy: the server adds to the log while others read it.</summary>
        public List<Call> Log { get { lock (sync) { return state.Log.ToList(); } } }
        /// <summary>When set, one line per request is written here.</summary>
        public TextWriter Output;

        /// <param name="port">0 takes the port of the addresses in the game's Resources/Url.json.</param>
        public Server(string dataFolder, int port = 0)
        {
            Directory.CreateDirectory(dataFolder);
            statePath = Path.Combine(dataFolder, "server.json");
            state = File.Exists(statePath)
                ? JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath))
                : new State();
            Data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            Port = port != 0 ? port : PortFromSettings();
        }

        /// <summary>The port of the user address in Resources/Url.json (beside this program, or in src/ above it).</summary>
        static int PortFromSettings()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                foreach (var path in new[] { Path.Combine(dir.FullName, "Resources", "Url.json"), Path.Combine(dir.FullName, "src", "Resources", "Url.json") })
                {
                    if (File.Exists(path))
                    {
                        var url = (string)JObject.Parse(File.ReadAllText(path))["_user"]["_android"]["_production"];
                        return new Uri(url).Port;
                    }
                }
            }
            throw new FileNotFoundException("Resources/Url.json not found");
        }

        public Server Start()
        {
            listener = new HttpListener();
            listener.Prefixes.Add(Address);
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            thread.Start();
            return this;
        }

        public void Stop()
        {
            if (listener == null)
            {
                return;
            }
            listener.Close();
            thread.Join();
            listener = null;
        }

        public void Dispose()
        {
            Stop();
        }

        void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException || e is IOException)
                {
                    // The client went away, or the server stopped while answering.
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            var call = new Call { Endpoint = context.Request.Url.Segments.Last().Trim('/'), Time = DateTime.Now };
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                call.Fields.Add(new KeyValuePair<string, string>(Decode(key), Decode(value)));
            }

            JObject reply;
            int code = 200;
            lock (sync)
            {
                reply = Answer(call);
                state.Log.Add(call);
                if (reply == null)
                {
                    code = 404;
                    reply = Error("unknown endpoint " + call.Endpoint);
                }
                File.WriteAllText(statePath, JsonConvert.SerializeObject(state, Formatting.Indented));
            }
            reply["eof"] = true;
            if (reply["error"] == null)
            {
                reply["error"] = string.Empty;
            }

            string text = reply.ToString(Formatting.None);
            if (Output != null)
            {
                Output.WriteLine(call.Endpoint + " " + string.Join(" ", call.Fields.Select(f => f.Key + "=" + f.Value)) + " -> " + text);
            }
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = code;
            // One request a connection: no idle connection outlives a stopped server (tests start one after another on the port).
            context.Response.KeepAlive = false;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        static JObject Error(string message)
        {
            return new JObject { ["error"] = message };
        }

        static int Int(Call call, string key)
        {
            int value;
            int.TryParse(call[key], out value);
            return value;
        }

        UserRecord FindUser(string generateId)
        {
            return string.IsNullOrEmpty(generateId) ? null : state.Users.FirstOrDefault(u => u.generateId == generateId);
        }

        /// <summary>The reply for one call, or null for an endpoint the game has not.</summary>
        JObject Answer(Call call)
        {
            switch (call.Endpoint)
            {
                case "Register": return Register(call);
                case "Login": return Login(call);
                case "GameLogin": return GameLogin(call);
                case "DetaRecovery": return DetaRecovery(call);
                case "GameLogOut": return GameLogOut(call);
                case "RegisterUser": return RegisterUser(call);
                case "GetIncentiveList": return new JObject { ["incentiveList"] = Data["incentiveList"] };
                case "GetGeneralList": return new JObject { ["generalList"] = Data["generalList"] };
                case "GetProductList": return new JObject { ["productList"] = Data["productList"] };
                case "Purchase": return Purchase(call);
                case "InsertLogSlot":
                case "InsertLogRecoup":
                case "InsertLogBuyBank":
                case "InsertLogAction":
                case "InsertHistoryPurchaseFailed":
                    // Kept in the log only.
                    return new JObject();
            }
            return null;
        }

        static JObject UserReply(UserRecord user)
        {
            return new JObject { ["user"] = new JObject { ["generateId"] = user.generateId, ["publicId"] = user.publicId } };
        }

        JObject Register(Call call)
        {
            int id = state.Users.Count + 1;
            var user = new UserRecord
            {
                id = id,
                generateId = Guid.NewGuid().ToString("N"),
                publicId = id.ToString("D8"),
                language = call["language"],
                appVer = call["appVer"],
                model = call["model"],
            };
            state.Users.Add(user);
            return UserReply(user);
        }

        JObject Login(Call call)
        {
            var user = FindUser(call["generateId"]);
            if (user == null)
            {
                return Error("unknown user");
            }
            user.appVer = call["appVer"];
            user.model = call["model"];
            return UserReply(user);
        }

        /// <summary>
        /// Progress below what the server holds (less experience) is not stored:
        /// the answer asks the device to recover (delete_flag 1). Otherwise the progress is stored and
        /// the first login of a day counts a login bonus.
        /// </summary>
        JObject GameLogin(Call call)
        {
            var user = FindUser(call["generate_id"]);
            if (user == null)
            {
                return Error("unknown user");
            }
            var now = DateTime.Now;
            user.loginTime = now.Ticks;
            var reply = new JObject { ["login_time"] = now.Ticks.ToString(), ["login_bonus_flag"] = 0 };
            if (Int(call, "exp") < user.exp)
            {
                reply["delete_flag"] = 1;
            }
            else
            {
                reply["delete_flag"] = 0;
                StoreProgress(user, call);
                user.appVer = call["appVer"];
                user.model = call["model"];
                string today = now.ToString("yyyy-MM-dd");
                if (user.lastLoginDay != today)
                {
                    user.lastLoginDay = today;
                    user.totalLogin++;
                    reply["login_bonus_flag"] = 1;
                }
            }
            reply["total_login"] = user.totalLogin;
            AddSale(reply, 1, now);
            AddSale(reply, 2, now);
            return new JObject { ["user"] = reply };
        }

        /// <summary>The first saleList entry of the category running now (start/end optional).</summary>
        void AddSale(JObject reply, int category, DateTime now)
        {
            var sale = Data["saleList"].FirstOrDefault(s => (int)s["category"] == category
                && (s["start"] == null || s["start"].Type == JTokenType.Null || DateTime.Parse((string)s["start"]) <= now)
                && (s["end"] == null || s["end"].Type == JTokenType.Null || DateTime.Parse((string)s["end"]) >= now));
            string prefix = "sale_category" + category;
            reply[prefix + "_id"] = sale == null ? 0 : (int)sale["id"];
            reply[prefix + "_sale_id"] = sale == null ? 0 : (int)sale["saleId"];
            reply[prefix + "_time_limit"] = sale == null ? 0 : (int)sale["timeLimit"];
        }

        static void StoreProgress(UserRecord user, Call call)
        {
            user.coin = Int(call, "coin");
            user.level = Int(call, "level");
            user.exp = Int(call, "exp");
            user.bank = Int(call, "bank");
        }

        JObject DetaRecovery(Call call)
        {
            var user = FindUser(call["generate_id"]);
            if (user == null)
            {
                return Error("unknown user");
            }
            return new JObject
            {
                ["userData"] = new JObject
                {
                    ["coin"] = user.coin,
                    ["bank"] = user.bank,
                    ["exp"] = user.exp,
                    // The game's language setting: 0 Japanese, 1 English (from the device language at Register).
                    ["language"] = user.language == "Japanese" ? 0 : 1,
                }
            };
        }

        JObject GameLogOut(Call call)
        {
            var user = FindUser(call["generate_id"]);
            if (user == null)
            {
                return Error("unknown user");
            }
            StoreProgress(user, call);
            return new JObject();
        }

        JObject RegisterUser(Call call)
        {
            var user = FindUser(call["generateId"]);
            if (user == null)
            {
                return Error("unknown user");
            }
            user.referrerType = call["referrerType"];
            return new JObject();
        }

        /// <summary>
        /// Checks the store stand-in's receipt (/tmp/brief/RECEIPT.md):
        /// {"Store":"StandIn","TransactionID":"t","Payload":"productId:t:paid"}. A new transaction is
        /// Purchased, one seen before Consumed, anything else Failed.
        /// </summary>
        JObject Purchase(Call call)
        {
            var user = FindUser(call["generateId"]);
            var product = Data["productList"].FirstOrDefault(p => (string)p["id"] == call["productId"]);
            string productId = product == null ? null : (string)product["productId"];
            int status = StatusFailed;
            JObject receipt = null;
            try
            {
                receipt = JObject.Parse(call["receipt"] ?? string.Empty);
            }
            catch (JsonException)
            {
            }
            if (user != null && product != null && receipt != null)
            {
                string transaction = (string)receipt["TransactionID"];
                if ((string)receipt["Store"] == "StandIn" && !string.IsNullOrEmpty(transaction)
                    && (string)receipt["Payload"] == productId + ":" + transaction + ":paid")
                {
                    if (state.Purchases.Any(p => p.transactionId == transaction))
                    {
                        status = StatusConsumed;
                    }
                    else
                    {
                        status = StatusPurchased;
                        state.Purchases.Add(new PurchaseRecord { generateId = user.generateId, productId = productId, transactionId = transaction });
                    }
                }
            }
            return new JObject { ["status"] = status, ["productId"] = productId };
        }
    }
}
