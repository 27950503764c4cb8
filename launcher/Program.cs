// dotnet run --project launcher -- client [frames]   |   dotnet run --project launcher -- server [frames] [-startPort N -endPort N ...]
// The server reads its own flags from the process command line, as it does under Unity. The client runs against
// the game-server stand-in (stubs/GameServer), started here on 127.0.0.1.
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
                Scenes.Play("ServerPortBench", frames);
                gameServer.Stop();
            }
            else
            {
                // The game's own servers can't be had: the client talks to the stand-in on 127.0.0.1, which keeps
                // its accounts in a file so the next run reads back the account this run created.
                string stateFile = Environment.GetEnvironmentVariable("GAME_SERVER_STATE")
                    ?? Path.Combine(Path.GetTempPath(), "game-server-stand-in.json");
                var server = GameServer.StandInServer.Start(stateFile);
                server.ApplyClientSettings();
                Scenes.Play("InitScene", frames);
                server.Stop();
            }
            return 0;
        }
    }
}
