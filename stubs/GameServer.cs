// Stand-in for the game's server: a small HTTP server on loopback answering the requests the
// game makes (token exchange, player info, deals, deal timers, bank products, session upload).
// Its deals and products come from the data files in server/ beside it. Not the real server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServerStandIn
{
    public sealed class GameServer : IDisposable
    {
        sealed class State
        {
            public List<string> Tokens = new List<string>();
            public List<JToken> Sessions = new List<JToken>();
            public Dictionary<int, long> StartedDeals = new Dictionary<int, long>();
        }

        readonly HttpListener _listener = new HttpListener();
        readonly string _stateFile;
        readonly State _state;

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port;
        /// <summary>The deals the server offers (server/deals.json); a test may change them.</summary>
        public JArray Deals { get; }
        public JArray Products { get; }
        public List<JToken> Sessions => _state.Sessions;
        public List<string> Requests { get; } = new List<string>();

        /// <param name="stateFolder">Where issued tokens and uploaded sessions are kept; null keeps them in memory.</param>
        /// <param name="port">0 takes a free port.</param>
        public GameServer(string stateFolder, int port = 0)
        {
            var data = Path.Combine(AppContext.BaseDirectory, "server");
            Deals = JArray.Parse(File.ReadAllText(Path.Combine(data, "deals.json")));
            Products = JArray.Parse(File.ReadAllText(Path.Combine(data, "products.json")));
            _stateFile = stateFolder == null ? null : Path.Combine(stateFolder, "server-state.json");
            _state = _stateFile != null && File.Exists(_stateFile)
                ? JsonConvert.DeserializeObject<State>(File.ReadAllText(_stateFile)) : new State();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                try { Answer(ctx); }
                catch (Exception e) { Reply(ctx, 500, JsonConvert.SerializeObject(new { error = e.Message })); }
            }
        }

        static void Reply(HttpListenerContext ctx, int code, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = code;
            ctx.Response.ContentType = "application/json";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        static Dictionary<string, string> Form(string body) =>
            body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=', 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        void Save()
        {
            if (_stateFile == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(_stateFile));
            File.WriteAllText(_stateFile, JsonConvert.SerializeObject(_state));
        }

        JObject Deal(JToken d)
        {
            var deal = (JObject)d.DeepClone();
            if (_state.StartedDeals.TryGetValue((int)deal["id"], out var started))
            {
                deal["isActive"] = true;
                deal["startedAt"] = started;
            }
            return deal;
        }

        void Answer(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath, body;
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            lock (_state)
            {
                Requests.Add(ctx.Request.HttpMethod + " " + path);
                if (path == "/")
                {
                    Reply(ctx, 200, "{}");
                    return;
                }
                if (path == "/auth/token")
                {
                    var form = Form(body);
                    if (string.IsNullOrEmpty(form.GetValueOrDefault("clientId")) || string.IsNullOrEmpty(form.GetValueOrDefault("idToken")))
                    {
                        Reply(ctx, 400, "{\"error\":\"clientId and idToken are required\"}");
                        return;
                    }
                    var token = Guid.NewGuid().ToString("N");
                    _state.Tokens.Add(token);
                    Save();
                    Reply(ctx, 200, JsonConvert.SerializeObject(new { accessToken = token, expiresIn = 3600 }));
                    return;
                }
                var auth = ctx.Request.Headers["Authorization"] ?? "";
                if (!auth.StartsWith("Bearer ") || !_state.Tokens.Contains(auth.Substring(7)))
                {
                    Reply(ctx, 401, "{\"error\":\"unauthorized\"}");
                    return;
                }
                switch (path)
                {
                    case "/player/info":
                        Reply(ctx, 200, JsonConvert.SerializeObject(new { id = _state.Tokens.IndexOf(auth.Substring(7)) + 1, sessions = _state.Sessions.Count }));
                        return;
                    case "/wordBubbles/deal/get-list":
                        Reply(ctx, 200, new JObject { ["Deals"] = new JArray(Deals.Select(Deal)), ["Purchases"] = new JArray() }.ToString(Formatting.None));
                        return;
                    case "/wordBubbles/deal/start-timer":
                        var id = int.Parse(Form(body).GetValueOrDefault("dealId", "0"));
                        var deal = Deals.FirstOrDefault(d => (int)d["id"] == id);
                        if (deal == null) { Reply(ctx, 404, "{\"error\":\"no such deal\"}"); return; }
                        if (!_state.StartedDeals.ContainsKey(id)) _state.StartedDeals[id] = Now;
                        Save();
                        Reply(ctx, 200, Deal(deal).ToString(Formatting.None));
                        return;
                    case "/wordBubbles/bank-product/get-list":
                        var products = new JArray(Products.Select(p =>
                        {
                            var product = (JObject)p.DeepClone();
                            if ((bool?)product["limitedTimeOffer"] == true) product["timeOffer"] = Now + (long)product["offerSeconds"];
                            product.Remove("offerSeconds");
                            return product;
                        }));
                        Reply(ctx, 200, new JObject { ["BankProducts"] = products }.ToString(Formatting.None));
                        return;
                    case "/session/add":
                        _state.Sessions.AddRange(JArray.Parse(body));
                        Save();
                        Reply(ctx, 200, "{}");
                        return;
                }
                Reply(ctx, 404, "{\"error\":\"not found\"}");
            }
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }
}
