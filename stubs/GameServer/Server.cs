// Stands in for the game's server (account server, game server and the login config file host): an HttpListener on 127.0.0.1 speaking the envelope of src/baseConnect.cs.
//
// Envelope (as baseConnect sends it): POST <kind>/<choose> or <path> with a JSON body (a GET carries
// it as ?json=<escaped JSON>), headers "token" and "playerid"; the reply is one JSON object, the
// reply fields plus "error": {"code": "0", "description": ""}. A refused request gets only the error
// with its code. A path that no handler knows gets code "404" and is logged (and kept in
// UnknownRequests), so that what is missing shows up in runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>A request as the handlers see it.</summary>
    public class Request
    {
        /// <summary>The path without the leading '/', e.g. "Login/Login_Signin" or "user/signin".</summary>
        public string Path;
        /// <summary>The request's JSON (an empty object when it sent none).</summary>
        public JsonObject Body;
        /// <summary>The "token" header (empty before sign-in).</summary>
        public string Token;
        /// <summary>The "playerid" header (empty before sign-in).</summary>
        public string PlayerId;
        /// <summary>This server's address as the client reached it, e.g. "http://127.0.0.1:8080".</summary>
        public string Host;
        /// <summary>The game server of the server list the request went to (its "num"): 1, or the number that leads the path ("2/Login/Login_Signin").</summary>
        public int Server = 1;
    }

    /// <summary>A refusal: the reply carries only "error" with this code.</summary>
    public class ServerError : Exception
    {
        public readonly string Code;

        public ServerError(int inCode, string inDescription) : base(inDescription)
        {
            Code = inCode.ToString();
        }
    }

    /// <summary>
    /// The server stand-in. Start(port) listens on 127.0.0.1 (port 0: a free port) and returns the
    /// port; Stop() ends it. State holds every account and player in memory.
    /// </summary>
    public partial class Server
    {
        readonly Dictionary<string, Func<Request, JsonObject>> routes = new Dictionary<string, Func<Request, JsonObject>>(StringComparer.OrdinalIgnoreCase);
        readonly object gate = new object();
        HttpListener listener;

        /// <summary>All accounts and players, their sessions and the shared chat.</summary>
        public readonly State State = new State();
        /// <summary>Where each request and refusal is written (null: nowhere).</summary>
        public Action<string> Log;
        /// <summary>The paths that no handler knew, in the order they came.</summary>
        public readonly List<string> UnknownRequests = new List<string>();

        public int Port { get; private set; }
        /// <summary>"http://127.0.0.1:&lt;port&gt;/" once started.</summary>
        public string Address { get { return "http://127.0.0.1:" + Port + "/"; } }

        public Server()
        {
            AddSignInRoutes();
            AddHomeRoutes();
            AddDockRoutes();
            // Each area of the game adds the routes of its own requests (<Area>Routes.cs).
            AddSystemRoutes();
            AddStoryRoutes();
            AddBattleRoutes();
            AddTeamRoutes();
            AddShopRoutes();
            AddSocialRoutes();
            AddActivityRoutes();
        }

        partial void AddSystemRoutes();
        partial void AddStoryRoutes();
        partial void AddBattleRoutes();
        partial void AddTeamRoutes();
        partial void AddShopRoutes();
        partial void AddSocialRoutes();
        partial void AddActivityRoutes();

        /// <summary>Listens on 127.0.0.1 at inPort (0: a free port) and returns the port.</summary>
        public int Start(int inPort = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int port = inPort != 0 ? inPort : FreePort();
                HttpListener candidate = new HttpListener();
                candidate.Prefixes.Add("http://127.0.0.1:" + port + "/");
                candidate.Prefixes.Add("http://localhost:" + port + "/");
                try
                {
                    candidate.Start();
                }
                catch (HttpListenerException)
                {
                    // A free port can be taken between the probe and the start: try another.
                    if (inPort != 0 || attempt >= 5)
                        throw;
                    continue;
                }
                listener = candidate;
                Port = port;
                Task.Run(Serve);
                return port;
            }
        }

        public void Stop()
        {
            HttpListener current = listener;
            listener = null;
            if (current != null)
                current.Close();
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        async Task Serve()
        {
            HttpListener current = listener;
            while (current != null && current.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await current.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext inContext)
        {
            string text;
            string contentType = "application/json; charset=utf-8";
            try
            {
                HttpListenerRequest http = inContext.Request;
                string path = Uri.UnescapeDataString(http.Url.AbsolutePath).Trim('/');
                string fileName = path.Substring(path.LastIndexOf('/') + 1);
                string host = "http://" + http.Url.Authority;
                if (fileName.EndsWith(LoginConfigSuffix, StringComparison.OrdinalIgnoreCase))
                {
                    text = LoginConfig(fileName.Substring(0, fileName.Length - LoginConfigSuffix.Length), host);
                    contentType = "text/plain; charset=utf-8";
                    Write("GET " + path);
                }
                else
                {
                    // Another game server of the list: its number leads the path (ServerList's host).
                    int server = 1;
                    int slash = path.IndexOf('/');
                    if (slash > 0 && int.TryParse(path.Substring(0, slash), out server))
                        path = path.Substring(slash + 1);
                    else
                        server = 1;
                    Request request = new Request
                    {
                        Path = path,
                        Server = server,
                        Body = ReadBody(http),
                        Token = http.Headers["token"] ?? string.Empty,
                        PlayerId = http.Headers["playerid"] ?? string.Empty,
                        Host = host,
                    };
                    text = Dispatch(request).ToJsonString();
                }
            }
            catch (Exception e)
            {
                Write("error: " + e);
                text = Refusal("500", e.Message).ToJsonString();
            }

            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                inContext.Response.StatusCode = 200;
                inContext.Response.ContentType = contentType;
                inContext.Response.ContentLength64 = bytes.Length;
                inContext.Response.OutputStream.Write(bytes, 0, bytes.Length);
                inContext.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        /// <summary>Runs the handler of the request's path (one at a time) and wraps its answer in the envelope.</summary>
        public JsonObject Dispatch(Request inRequest)
        {
            Func<Request, JsonObject> handler;
            if (!routes.TryGetValue(inRequest.Path, out handler))
            {
                lock (gate)
                    UnknownRequests.Add(inRequest.Path);
                Write("unknown request " + inRequest.Path + " " + inRequest.Body.ToJsonString());
                return Refusal("404", "unknown request: " + inRequest.Path);
            }

            try
            {
                JsonObject reply;
                lock (gate)
                    reply = handler(inRequest) ?? new JsonObject();
                reply["error"] = new JsonObject { ["code"] = "0", ["description"] = string.Empty };
                Write((inRequest.Server > 1 ? inRequest.Server + "/" : string.Empty) + inRequest.Path + " " + inRequest.Body.ToJsonString());
                return reply;
            }
            catch (ServerError e)
            {
                Write(inRequest.Path + " refused " + e.Code + ": " + e.Message);
                return Refusal(e.Code, e.Message);
            }
        }

        static JsonObject Refusal(string inCode, string inDescription)
        {
            return new JsonObject { ["error"] = new JsonObject { ["code"] = inCode, ["description"] = inDescription } };
        }

        /// <summary>The POST body, or for a GET the "json" query value; an empty object when there is none.</summary>
        static JsonObject ReadBody(HttpListenerRequest inRequest)
        {
            string text;
            if (inRequest.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(inRequest.InputStream, Encoding.UTF8))
                    text = reader.ReadToEnd();
            }
            else
                text = inRequest.QueryString["json"];
            if (string.IsNullOrWhiteSpace(text))
                return new JsonObject();
            try
            {
                return JsonNode.Parse(text) as JsonObject ?? new JsonObject();
            }
            catch (Exception)
            {
                return new JsonObject();
            }
        }

        void Route(string inPath, Func<Request, JsonObject> inHandler)
        {
            routes[inPath] = inHandler;
        }

        void Write(string inLine)
        {
            Action<string> log = Log;
            if (log != null)
                log("[GameServer] " + inLine);
        }

        /// <summary>The signed-in player of the request's token on the request's server; 2047 (token expired: the client signs in again) when there is none.</summary>
        Player Me(Request inRequest)
        {
            Account account = State.OnServer(State.FindSession(inRequest.Token), inRequest.Server);
            if (account == null || account.Player == null)
                throw new ServerError(ErrorCode.TokenExpired, "no signed-in player for this token");
            return account.Player;
        }

        #region JSON helpers
        static string Str(JsonObject inJson, string inKey)
        {
            JsonNode node = inJson[inKey];
            if (node == null)
                return string.Empty;
            JsonValue value = node as JsonValue;
            string s;
            if (value != null && value.TryGetValue(out s))
                return s;
            return node.ToJsonString();
        }

        static int Int(JsonObject inJson, string inKey, int inDefault = 0)
        {
            JsonValue value = inJson[inKey] as JsonValue;
            if (value == null)
                return inDefault;
            int i;
            if (value.TryGetValue(out i))
                return i;
            double d;
            if (value.TryGetValue(out d))
                return (int)d;
            string s;
            if (value.TryGetValue(out s) && int.TryParse(s, out i))
                return i;
            return inDefault;
        }

        /// <summary>Times as the client reads them (Util.DateTimeHelper.GetDateTime): UTC text "yyyy/MM/dd HH:mm:ss".</summary>
        static string Time(DateTime inUtc)
        {
            return inUtc.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion
    }

    /// <summary>The error codes that the client checks or shows (as the text "Server_&lt;code&gt;").</summary>
    public static class ErrorCode
    {
        /// <summary>The team name is refused (empty, too long or taken); the client titles the create-team error with ServerTitle_1006.</summary>
        public const int NameRefused = 1006;
        /// <summary>The account has no team on this server yet; the client titles sign-in errors with ServerTitle_2017.</summary>
        public const int NoPlayer = 2017;
        /// <summary>The token is unknown or expired (ManagerSignIn.TokenExpireErrorCode): the client asks for the server list again.</summary>
        public const int TokenExpired = 2047;
        /// <summary>The player has too little of what a request costs (coin, crystals, items...).</summary>
        public const int NotEnough = 1404;
        /// <summary>A request that lacks what it needs (an empty chat message).</summary>
        public const int BadRequest = 1001;
    }
}
