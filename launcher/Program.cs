// dotnet run --project launcher -- client [frames] [tutorial step] [quick]   |   dotnet run --project launcher -- server [frames] [-startPort N -endPort N ...]
// dotnet run --project launcher -- robots [count] [frames]: the load test's robots, matched together.
// The server reads its own flags from the process command line, as it does under Unity. The client runs against
// the game-server stand-in (stubs/GameServer), started here on 127.0.0.1; a tutorial step given makes this device a
// guest at that step (2: the tutorial finished, so the start goes to the lobby), and "quick" starts a quick match
// once the lobby shows. With GAMELIFT_FLEET_PORT set in both shells, the client's matches are placed on the server
// (stubs/GameLift/FleetChannel.cs).
using System;
using System.IO;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "client";
            int frames = args.Length > 1 && int.TryParse(args[1], out int n) ? n : 3000;
            if (mode == "server")
            {
                // The server's own requests (app, garage and stadium data, the bundle catalogue) go to the stand-in too.
                var gameServer = GameServer.StandInServer.Start();
                gameServer.ApplyClientSettings();
                // The host (a fleet's) starts the server process anew once it has ended (ProcessEnding after its
                // match), so a server waits idle for the next match; each start binds a port of the range.
                Scenes.Play("ServerPortBench", frames, () =>
                {
                    if (Aws.GameLift.Server.GameLiftServerAPI.ProcessEnded)
                    {
                        StartServerProcess();
                    }
                });
                gameServer.Stop();
            }
            else if (mode == "robots")
            {
                // The load test (RobotClientContoller and its panel): the robots sign in on the stand-in, are matched
                // together and, with GAMELIFT_FLEET_PORT set, placed on the server of the other shell.
                int robots = args.Length > 1 ? int.Parse(args[1]) : 2;
                var server = GameServer.StandInServer.Start();
                server.ApplyClientSettings();
                server.PlayersPerMatch = robots;
                if (Aws.GameLift.Server.FleetChannel.Port != 0)
                {
                    server.PlaceGameSession = (gameSession, playerSessions) => server.DedicatedServerPort = Aws.GameLift.Server.FleetChannel.PlaceGameSession(playerSessions);
                }
                bool started = false;
                Scenes.Play("Robots", args.Length > 2 ? int.Parse(args[2]) : 3000, () => started = started || StartRobots(robots));
                server.Stop();
            }
            else
            {
                // The game's own servers can't be had: the client talks to the stand-in on 127.0.0.1, which keeps
                // its accounts in a file so the next run reads back the account this run created.
                string stateFile = Environment.GetEnvironmentVariable("GAME_SERVER_STATE")
                    ?? Path.Combine(Path.GetTempPath(), "game-server-stand-in.json");
                var server = GameServer.StandInServer.Start(stateFile);
                server.ApplyClientSettings();
                if (args.Length > 2)
                {
                    server.AddGuest(UnityEngine.Host.DeviceId, int.Parse(args[2]));
                }
                if (Aws.GameLift.Server.FleetChannel.Port != 0)
                {
                    server.PlaceGameSession = (gameSession, playerSessions) => server.DedicatedServerPort = Aws.GameLift.Server.FleetChannel.PlaceGameSession(playerSessions);
                }
                bool quick = args.Length > 3 && args[3] == "quick";
                Scenes.Play("InitScene", frames, () =>
                {
                    // With a fleet, the quick match waits for the other shell's server to take placements.
                    if (quick && ELNONEX.RiEngine.Instance != null && ELNONEX.RiEngine.Instance.StateMgr != null && ELNONEX.RiEngine.Instance.StateMgr.CurrentState is ELNONEX.StateManagement.LobbyState
                        && (Aws.GameLift.Server.FleetChannel.Port == 0 || Aws.GameLift.Server.FleetChannel.Open()))
                    {
                        // What the room's Start does for a quick match.
                        quick = false;
                        ELNONEX.Utils.Services.Get<CreateMatchService>().StartQuickMatch();
                    }
                });
                server.Stop();
            }
            return 0;
        }

        /// <summary>What the load test's user does once its panel shows: types the number of robots and presses Start.</summary>
        public static bool StartRobots(int count)
        {
            RobotClientControlPanelUI panel = UnityEngine.Object.FindObjectOfType<RobotClientControlPanelUI>();
            UIEventListener start = panel == null ? null : panel.transform.Find("ButtonStart").GetComponent<UIEventListener>();
            if (start == null || start.onClick == null)
            {
                return false;
            }
            panel.transform.Find("TextNumClients/InputField").GetComponent<UnityEngine.UI.InputField>().text = count.ToString();
            // More than two robots play one match: its team size as the debug panel's team-size slider sets it.
            if (count > 2)
            {
                ELNONEX.Utils.Services.Get<ScDebugDataManager>().PlayerTeamSize = count / 2;
            }
            start.onClick();
            return true;
        }

        /// <summary>Starts the server as the host starts its process: the boot scene, ServerPortBench, with no
        /// bundle loaded yet (the game keeps its loaded bundles in statics). A test's server is started the same way.</summary>
        public static void StartServerProcess()
        {
            UnityEngine.Host.Reset();
            AssetBundleRequest.ClearLoadedBundles();
            Aws.GameLift.Server.GameLiftServerAPI.ProcessEnded = false;
            Scenes.Register();
            UnityEngine.Host.LoadScene("ServerPortBench");
        }
    }
}
