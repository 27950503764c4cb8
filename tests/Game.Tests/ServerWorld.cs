// Test helper: the dedicated server as a second game instance in this process. The game keeps its services, its
// scenes and its once-a-process flags in statics, so the server gets its own copy of Game, Stubs and Launcher in an
// isolated load context (its own Services, Host, Time, GameLift stand-in) and is started, and started anew once it has
// ended, as `launcher -- server` does (Launcher.Program.StartServerProcess). The test steps it between the client's frames.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Game.Tests
{
    internal sealed class ServerWorld : IDisposable
    {
        sealed class ServerContext : AssemblyLoadContext
        {
            readonly string m_folder;

            public ServerContext(string folder) : base("dedicated-server", true)
            {
                m_folder = folder;
            }

            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name == "Game" || name.Name == "Stubs" || name.Name == "Launcher")
                {
                    return LoadFromAssemblyPath(Path.Combine(m_folder, name.Name + ".dll"));
                }
                return null;
            }
        }

        readonly ServerContext m_context;
        readonly Assembly m_game;
        readonly Assembly m_stubs;
        readonly string m_markers;
        GameServer.StandInServer m_gameServer;
        readonly System.Collections.Concurrent.ConcurrentQueue<Action> m_posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        ServerWorld()
        {
            m_context = new ServerContext(Path.GetDirectoryName(typeof(ServerWorld).Assembly.Location));
            m_game = m_context.LoadFromAssemblyName(new AssemblyName("Game"));
            m_stubs = m_context.LoadFromAssemblyName(new AssemblyName("Stubs"));
            m_markers = Path.Combine(Path.GetTempPath(), "server-world-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_markers);
        }

        /// <summary>Starts the server as the launcher does; its marker files go to a folder of its own.</summary>
        static ServerWorld Start()
        {
            ServerWorld world = new ServerWorld();
            world.SetStatic("ri.Networking.Server.ServerStatus", "m_location_prefix", Path.Combine(world.m_markers, "RBS_"));
            using (world.m_context.EnterContextualReflection())
            {
                world.StartServerProcess();
            }
            return world;
        }

        /// <summary>
        /// Starts the server, steps it (and the client) until it is ready, and makes it the dedicated server that the
        /// game-server stand-in places its matches on (the fleet opening the game session on it).
        /// </summary>
        public static ServerWorld StartFor(GameServer.StandInServer gameServer)
        {
            ServerWorld world = Start();
            world.m_gameServer = gameServer;
            if (!world.StepUntil(() => world.HasStatus("Ready"), 3000))
            {
                world.Dispose();
                throw new InvalidOperationException("the dedicated server did not get ready");
            }
            gameServer.PlaceGameSession = (gameSession, playerSessions) =>
            {
                gameServer.DedicatedServerPort = world.Port;
                world.Post(() => world.Call("Aws.GameLift.Server.GameLiftServerAPI", "StartGameSession", new object[] { playerSessions }));
            };
            return world;
        }

        /// <summary>Steps the client and the server in turn until done (GameRun.StepUntil).</summary>
        public bool StepUntil(Func<bool> done, int maxFrames)
        {
            return GameRun.StepUntil(() => { Step(); System.Threading.Thread.Sleep(1); return done(); }, maxFrames);
        }

        /// <summary>The status the server last published (ServerStatus's marker file).</summary>
        public bool HasStatus(string status)
        {
            return File.Exists(Path.Combine(m_markers, "RBS_" + status));
        }

        public int Port
        {
            get { return (int)Static("ELNONEX.ServerStartup", "GameLiftPort"); }
        }

        /// <summary>Runs the action on the test's thread before the server's next frame (as the fleet's calls
        /// reach the server between its frames).</summary>
        public void Post(Action action)
        {
            m_posted.Enqueue(action);
        }

        public void Step()
        {
            using (m_context.EnterContextualReflection())
            {
                Action posted;
                while (m_posted.TryDequeue(out posted))
                {
                    posted();
                }
                // As the launcher's host, the process is started anew once it has ended.
                if ((bool)Static("Aws.GameLift.Server.GameLiftServerAPI", "ProcessEnded"))
                {
                    StartServerProcess();
                }
                Host("Step");
            }
        }

        void StartServerProcess()
        {
            m_context.LoadFromAssemblyName(new AssemblyName("Launcher")).GetType("Launcher.Program").GetMethod("StartServerProcess").Invoke(null, null);
        }

        public Type GameType(string name)
        {
            return m_game.GetType(name, true);
        }

        /// <summary>The server's service of the type named (ELNONEX.Utils.Services.Get).</summary>
        public object Service(string typeName)
        {
            return GameType("ELNONEX.Utils.Services").GetMethod("Get").MakeGenericMethod(GameType(typeName)).Invoke(null, null);
        }

        /// <summary>A UnityEngine.Vector3 of the server's copy of the engine.</summary>
        public object Vector(float x, float y, float z)
        {
            return Activator.CreateInstance(m_stubs.GetType("UnityEngine.Vector3", true), x, y, z);
        }

        public object Static(string typeName, string member)
        {
            Type type = m_game.GetType(typeName) ?? m_stubs.GetType(typeName, true);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            PropertyInfo property = type.GetProperty(member, flags);
            return property != null ? property.GetValue(null) : type.GetField(member, flags).GetValue(null);
        }

        public void SetStatic(string typeName, string field, object value)
        {
            (m_game.GetType(typeName) ?? m_stubs.GetType(typeName, true)).GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        /// <summary>Calls a static method of the server's copy of a type (the GameLift stand-in, the host ...).</summary>
        public object Call(string typeName, string method, params object[] args)
        {
            Type type = m_game.GetType(typeName) ?? m_stubs.GetType(typeName, true);
            using (m_context.EnterContextualReflection())
            {
                return type.GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
            }
        }

        object Host(string method, params object[] args)
        {
            return m_stubs.GetType("UnityEngine.Host", true).GetMethod(method).Invoke(null, args);
        }

        public void Dispose()
        {
            if (m_gameServer != null)
            {
                m_gameServer.PlaceGameSession = null;
            }
            using (m_context.EnterContextualReflection())
            {
                // The server's socket is closed as its own idle state would on a new session.
                if ((bool)GameType("ELNONEX.Utils.Services").GetMethod("Has").MakeGenericMethod(GameType("ELNONEX.Networking.Server.DedicatedServer")).Invoke(null, null))
                {
                    GameType("ELNONEX.Networking.Server.DedicatedServer").GetMethod("Destroy").Invoke(Service("ELNONEX.Networking.Server.DedicatedServer"), null);
                }
                Host("Reset");
            }
            m_context.Unload();
            Directory.Delete(m_markers, true);
        }
    }
}
