// Stand-in for the game's servers (which can't be had): the API (General and Game backends), the
// asset-bundle bucket, the RTA realtime line and the chat line, all on 127.0.0.1 at free ports.
// The launcher and the tests start it, point the client at it (ApplyClientSettings) and read its
// in-memory State back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public class StandInServer
    {
        /// <summary>Names of the environment variables the client reads its hosts from.</summary>
        public const string ApiUrlSetting = "GAME_API_URL";
        public const string GameApiUrlSetting = "GAME_SC_API_URL";
        public const string BucketUrlSetting = "GAME_BUCKET_URL";
        public const string RtaHostSetting = "GAME_RTA_HOST";
        public const string RtaPortSetting = "GAME_RTA_PORT";
        public const string ChatHostSetting = "GAME_CHAT_HOST";
        public const string ChatPortSetting = "GAME_CHAT_PORT";

        public const string Host = "127.0.0.1";

        private HttpListener m_listener;
        private Thread m_thread;
        private volatile bool m_running;
        private readonly List<ApiRoute> m_routes = new List<ApiRoute>();

        public GameServerState State { get; private set; }
        public string StateFile { get; private set; }
        public int HttpPort { get; private set; }
        public string ApiUrl { get { return "http://" + Host + ":" + HttpPort; } }
        public string GameApiUrl { get { return ApiUrl; } }
        public string BucketUrl { get { return ApiUrl + "/cdn"; } }
        public RealtimeServer Realtime { get; private set; }
        public ChatServer Chat { get; private set; }
        public int RtaPort { get { return Realtime.Port; } }
        public int ChatPort { get { return Chat.Port; } }

        /// <summary>Where matchmaking and started challenges send the players: the dedicated server
        /// that `launcher -- server` or a test runs on loopback.</summary>
        public string DedicatedServerHost { get; set; } = Host;
        public int DedicatedServerPort { get; set; }

        /// <summary>The fleet's part when matchmaking places a match: called with the game session id and the
        /// players' session ids before the players are sent to the dedicated server, so the server's GameLift
        /// stand-in can open that session (GameLiftServerAPI.StartGameSession); it may set DedicatedServerPort to the
        /// port of the server process that opens it.</summary>
        public Action<string, string[]> PlaceGameSession { get; set; }

        /// <summary>How many queued players of one kind make a match (1: a player is matched alone,
        /// the dedicated server fills the rest with bots).</summary>
        public int PlayersPerMatch { get; set; } = 1;

        /// <summary>The bundles the bucket holds: the names the game loads its assets from, each served as
        /// BundleFile makes it; the Unity stand-in opens it as a bundle of blank placeholders.</summary>
        public List<string> Bundles { get; } = new List<string>
        {
            "ui_prefabs", "ui_skillcard", "ui_joystick", "ui_trainingui", "ui_shopping", "ui_announcewinner",
            "ui_achievementsui", "ui_wheel", "ui_topper", "ui_statusmessage", "ui_creatematch", "ui_scoreboard",
            "ui_maingamebutton", "ui_lobby", "ui_garage", "ui_dialogue", "ui_rankings", "ui_editplayername",
            "ui_mainhud", "ui_social", "ui_ftue", "ui_tournament", "ui_sharecode", "ui_settingui", "ui_joinmatchui",
            "ui_gameresult", "ui_carupgrade", "ui_chestanimation", "ui_levelup", "ui_musicwave", "ui_playgame",
            "ui_minigameselect", "ui_wagermatchselect", "ui_matchmaking", "ui_matchsearch", "ui_logoloading",
            "ui_announcement", "ui_calendar", "ui_profile", "ui_friendsui", "ui_chatui", "ui_chatmessage", "ui_newscenterui",
            "atlas", "atlas_common", "atlas_tier", "atlas_garage_trail_icon", "music", "localization",
            "chest_ftue", "chest_silver", "chest_gacha", "ai", "lobbypodium", "arena2_bullet",
            "assets/bundles/car/sedan/sedan", "assets/bundles/car/sedan/sedan_wheel", "assets/bundles/car/common/engine_glow",
            "assets/bundles/prefabs/bulletvehicle", "assets/bundles/cubemaps/cubemap_scene",
            "assets/bundles/prefabs/ball", "skybox/skybox_arena2", "goal_celebrate", "ui_matchfinalcountdown", "debug",
            "ui_ftuedirectionui", "ftue/opening", "assets/bundles/prefabs/boostnode",
            "ui_suddendeath", "ui_endcardui", "ui_replayscreen", "ui_recordhighlight", "ui_qrcode", "ui_rateme",
            "ui_victoryresult", "ui_tournamenttierup", "ui_statusnotifmessage", "ui_red_team_wins", "ui_blue_team_wins",
            "ui_groupchannel", "ui_invitefb", "ui_playerprofile", "arena2_hard", "arena2_medium",
            "assets/bundles/car/dusteffect/wheel_dust", "assets/bundles/cubemaps/simplecubemap", "boosttrail",
        };

        /// <summary>The files the bundles hold (bundle name -&gt; asset path -&gt; text), in their plainest
        /// working form: the AI definitions (no characters), the arena's skybox material, and the car icon atlas
        /// (its sprites' names, a line each).</summary>
        public Dictionary<string, Dictionary<string, string>> BundleAssets { get; } = new Dictionary<string, Dictionary<string, string>>
        {
            { "ai", new Dictionary<string, string> { { "Assets/Bundles/ai/ai.yaml", "version: 1\n" } } },
            { "skybox/skybox_arena2", new Dictionary<string, string> { { "Assets/Bundles/Skybox/skybox_arena2.mat", string.Empty } } },
            { "atlas", new Dictionary<string, string> { { "Assets/Bundles/UIAtlas/CarIconAtlas.png", "car_icon_1\ncar_icon_62\n" } } },
        };

        /// <summary>Bundle catalogue text served at .../catalog.txt; when not set, the bucket's Bundles,
        /// each as four lines: "[name]", CRC, MD5 and hash.</summary>
        public string BundleCatalog
        {
            get
            {
                if (m_bundleCatalog != null)
                {
                    return m_bundleCatalog;
                }
                var catalog = new StringBuilder();
                foreach (string name in Bundles)
                {
                    string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(BundleFile(name))).ToLowerInvariant();
                    catalog.Append("[" + name + "]\n0\n" + md5 + "\n" + md5 + "\n");
                }
                return catalog.ToString();
            }
            set { m_bundleCatalog = value; }
        }
        private string m_bundleCatalog;

        /// <summary>Writes each served request to the console.</summary>
        public bool LogToConsole { get; set; } = true;

        /// <summary>Starts the stand-in on free ports of 127.0.0.1. With a state file, the state is
        /// read from it when it exists and written back after each changing request.</summary>
        public static StandInServer Start(string stateFile = null)
        {
            var server = new StandInServer();
            server.StateFile = stateFile;
            if (stateFile != null && File.Exists(stateFile))
            {
                server.State = GameServerState.Load(stateFile);
                // Connections and matchmaking do not outlive a restart.
                foreach (Account account in server.State.Accounts.Values)
                {
                    account.Online = false;
                }
                server.State.MatchmakingQueue.Clear();
                server.State.PendingMatches.Clear();
            }
            else
            {
                server.State = new GameServerState();
                StandInData.Fill(server.State);
            }
            server.State.LevelRaised = (account, level) => GeneralApi.LevelUp(server, account, level);
            server.Realtime = new RealtimeServer(server);
            server.Chat = new ChatServer(server);
            new GeneralApi(server).Register();
            new GameApi(server).Register();
            server.StartHttp();
            server.Realtime.Start();
            server.Chat.Start();
            return server;
        }

        public void Stop()
        {
            m_running = false;
            try
            {
                m_listener.Stop();
                m_listener.Close();
            }
            catch (Exception)
            {
            }
            Realtime.Stop();
            Chat.Stop();
        }

        /// <summary>The client settings as environment variables, for a client run in another process.</summary>
        public Dictionary<string, string> ClientSettings
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { ApiUrlSetting, ApiUrl },
                    { GameApiUrlSetting, GameApiUrl },
                    { BucketUrlSetting, BucketUrl },
                    { RtaHostSetting, Host },
                    { RtaPortSetting, RtaPort.ToString() },
                    { ChatHostSetting, Host },
                    { ChatPortSetting, ChatPort.ToString() },
                };
            }
        }

        /// <summary>Points a client run in this process at the stand-in.</summary>
        public void ApplyClientSettings()
        {
            foreach (var setting in ClientSettings)
            {
                Environment.SetEnvironmentVariable(setting.Key, setting.Value);
            }
        }

        public void Map(string method, string pattern, Func<ApiRequest, JsonNode> handler)
        {
            m_routes.Add(new ApiRoute(method, pattern, handler));
        }

        /// <summary>Sends a realtime message {category, topic, payload} to a user's RTA line.</summary>
        public bool Push(long userId, string category, string topic, JsonNode payload)
        {
            return Realtime.Push(userId, category, topic, payload);
        }

        /// <summary>Reads (or changes) the state under its lock, e.g.
        /// server.Read(s =&gt; s.FindByDevice(id).Data["ftue_progress"]).</summary>
        public T Read<T>(Func<GameServerState, T> read)
        {
            lock (State.SyncRoot)
            {
                return read(State);
            }
        }

        /// <summary>Holds an account for a guest device as if it had played before, with the
        /// given tutorial progress; returns its user id.</summary>
        public long AddGuest(string deviceId, int ftueProgress)
        {
            lock (State.SyncRoot)
            {
                Account account = State.FindByDevice(deviceId) ?? State.CreateAccount();
                account.DeviceId = deviceId;
                account.Data["ftue_progress"] = ftueProgress;
                if (StateFile != null)
                {
                    State.Save(StateFile);
                }
                return account.UserId;
            }
        }

        public List<ServedRequest> RequestLog
        {
            get
            {
                lock (State.SyncRoot)
                {
                    return State.RequestLog.ToList();
                }
            }
        }

        public void Log(string line)
        {
            if (LogToConsole)
            {
                Console.WriteLine("[GameServer] " + line);
            }
        }

        private void StartHttp()
        {
            for (int attempt = 0; ; attempt++)
            {
                // GAME_SERVER_HTTP_PORT, when set, is the port taken (so the server of another shell can be pointed here).
                string port = Environment.GetEnvironmentVariable("GAME_SERVER_HTTP_PORT");
                var probe = new TcpListener(IPAddress.Loopback, port == null ? 0 : int.Parse(port));
                probe.Start();
                HttpPort = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                m_listener = new HttpListener();
                m_listener.Prefixes.Add("http://" + Host + ":" + HttpPort + "/");
                try
                {
                    m_listener.Start();
                    break;
                }
                catch (HttpListenerException)
                {
                    if (attempt > 10)
                    {
                        throw;
                    }
                }
            }
            m_running = true;
            m_thread = new Thread(Serve) { IsBackground = true, Name = "GameServer.Http" };
            m_thread.Start();
        }

        private void Serve()
        {
            while (m_running)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            string contentType = "application/json";
            string text;
            byte[] file = null;
            var served = new ServedRequest();
            try
            {
                string rawPath = context.Request.RawUrl ?? "/";
                string query = string.Empty;
                int queryStart = rawPath.IndexOf('?');
                if (queryStart >= 0)
                {
                    query = rawPath.Substring(queryStart + 1);
                    rawPath = rawPath.Substring(0, queryStart);
                }
                while (rawPath.Contains("//"))
                {
                    rawPath = rawPath.Replace("//", "/");
                }
                string method = context.Request.HttpMethod.ToUpperInvariant();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                served.Method = method;
                served.Path = rawPath;
                served.Query = query;
                served.Body = body;
                Log(method + " " + rawPath + (query.Length > 0 ? "?" + query : string.Empty));

                if (rawPath.StartsWith("/cdn/"))
                {
                    contentType = "text/plain";
                    text = string.Empty;
                    file = ServeBucket(rawPath, out status);
                }
                else
                {
                    text = ServeApi(method, rawPath, query, body, context.Request.Headers["X-Authentication"], served, out status);
                }
            }
            catch (Exception e)
            {
                status = 500;
                text = ErrorBody(new ApiError(5000, "error", e.Message, 500));
                Log("error: " + e);
            }
            served.Status = status;
            lock (State.SyncRoot)
            {
                State.RequestLog.Add(served);
            }
            try
            {
                byte[] bytes = file ?? Encoding.UTF8.GetBytes(text);
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>The bucket serves the bundle catalogue at
        /// /cdn/AssetBundles/&lt;env&gt;/&lt;version&gt;/&lt;platform&gt;/catalog.txt and each of its Bundles
        /// beside it.</summary>
        private byte[] ServeBucket(string path, out int status)
        {
            if (path.StartsWith("/cdn/AssetBundles/") && path.EndsWith("/catalog.txt"))
            {
                status = 200;
                return Encoding.UTF8.GetBytes(BundleCatalog);
            }
            // The bundle's name is the path after <env>/<version>/<platform>/ (a car's is a path of its own).
            string bundleName = string.Join("/", path.Split('/').Skip(6));
            if (path.StartsWith("/cdn/AssetBundles/") && Bundles.Contains(bundleName))
            {
                status = 200;
                return BundleFile(bundleName);
            }
            status = 404;
            return Encoding.UTF8.GetBytes("404 not found");
        }

        /// <summary>A bundle's file: a zip archive of its BundleAssets (which the Unity stand-in opens as the
        /// bundle's text assets), or, for a bundle of art alone, its name (a blank bundle).</summary>
        private byte[] BundleFile(string name)
        {
            Dictionary<string, string> assets;
            if (!BundleAssets.TryGetValue(name, out assets))
            {
                return Encoding.UTF8.GetBytes(name);
            }
            using (var stream = new MemoryStream())
            {
                using (var archive = new System.IO.Compression.ZipArchive(stream, System.IO.Compression.ZipArchiveMode.Create, true))
                {
                    foreach (var asset in assets)
                    {
                        using (var writer = new StreamWriter(archive.CreateEntry(asset.Key).Open(), new UTF8Encoding(false)))
                        {
                            writer.Write(asset.Value);
                        }
                    }
                }
                return stream.ToArray();
            }
        }

        private string ServeApi(string method, string path, string query, string body, string session, ServedRequest served, out int status)
        {
            string apiPath = path;
            if (apiPath.StartsWith("/v1/"))
            {
                apiPath = apiPath.Substring(3);
            }
            string[] segments = apiPath.Trim('/').Split('/');
            var request = new ApiRequest();
            request.Method = method;
            request.Path = apiPath.Trim('/');
            foreach (string pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                request.Query[key] = value;
            }
            if (!string.IsNullOrWhiteSpace(body))
            {
                try
                {
                    request.Body = JsonNode.Parse(body);
                }
                catch (JsonException)
                {
                    status = 400;
                    return ErrorBody(ApiError.BadRequest("bad_request", "body is not JSON"));
                }
            }

            ApiRoute route = m_routes.FirstOrDefault(r => r.Match(method, segments, request));
            if (route == null)
            {
                status = 404;
                return ErrorBody(ApiError.NotFound("route " + method + " " + request.Path));
            }
            try
            {
                JsonNode data;
                lock (State.SyncRoot)
                {
                    request.Account = State.FindBySession(session);
                    if (request.Account != null)
                    {
                        served.UserId = request.Account.UserId;
                        request.Account.AccessTime = GameServerState.Now();
                    }
                    data = route.Handler(request);
                    if (StateFile != null && method != "GET")
                    {
                        State.Save(StateFile);
                    }
                }
                status = 200;
                var reply = new JsonObject { ["code"] = 0, ["data"] = data };
                return reply.ToJsonString(StandInJson.Options);
            }
            catch (ApiError error)
            {
                status = error.HttpStatus;
                return ErrorBody(error);
            }
        }

        private static string ErrorBody(ApiError error)
        {
            var reply = new JsonObject
            {
                ["code"] = error.Code,
                ["data"] = new JsonObject { ["name"] = error.Name, ["description"] = error.Message },
            };
            return reply.ToJsonString(StandInJson.Options);
        }
    }
}
