// Stand-in for the Amazon GameLift fleet service between two processes of one machine: with GAMELIFT_FLEET_PORT set,
// the ready server process (`launcher -- server`) takes game session placements on that loopback port, and the
// game's backend (the game-server stand-in of `launcher -- client`) places its matches there. A placement is one
// line of the players' session ids; the server process opens that game session between its frames
// (GameLiftServerAPI.StartGameSession) and answers with the port its players connect to (0: no process is ready).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Aws.GameLift.Server
{
    public static class FleetChannel
    {
        public const string PortSetting = "GAMELIFT_FLEET_PORT";

        static TcpListener s_listener;

        /// <summary>The channel's loopback port (GAMELIFT_FLEET_PORT), 0 when not set.</summary>
        public static int Port
        {
            get
            {
                int port;
                return int.TryParse(Environment.GetEnvironmentVariable(PortSetting), out port) ? port : 0;
            }
        }

        /// <summary>In the server process: takes placements from now on (once a process).</summary>
        internal static void Listen(Func<int> readyPort)
        {
            if (Port == 0 || s_listener != null)
            {
                return;
            }
            s_listener = new TcpListener(IPAddress.Loopback, Port);
            s_listener.Start();
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    using (TcpClient placement = s_listener.AcceptTcpClient())
                    using (StreamReader reader = new StreamReader(placement.GetStream()))
                    using (StreamWriter writer = new StreamWriter(placement.GetStream()))
                    {
                        string line = reader.ReadLine();
                        // A look whether the channel is open (Open) brings no line.
                        if (line == null)
                        {
                            continue;
                        }
                        string[] playerSessionIds = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        int port = readyPort();
                        if (port != 0)
                        {
                            UnityEngine.EngineRuntime.RunNextFrame(() => GameLiftServerAPI.StartGameSession(playerSessionIds));
                        }
                        writer.WriteLine(port);
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>In the backend's process: whether a server process takes placements now.</summary>
        public static bool Open()
        {
            using (TcpClient probe = new TcpClient())
            {
                try
                {
                    probe.Connect(IPAddress.Loopback, Port);
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }

        /// <summary>In the backend's process: places a game session for these players on the fleet's server process
        /// and returns the port the players connect to.</summary>
        public static int PlaceGameSession(string[] playerSessionIds)
        {
            using (TcpClient placement = new TcpClient())
            {
                placement.Connect(IPAddress.Loopback, Port);
                StreamWriter writer = new StreamWriter(placement.GetStream());
                writer.WriteLine(string.Join(" ", playerSessionIds));
                writer.Flush();
                return int.Parse(new StreamReader(placement.GetStream()).ReadLine());
            }
        }
    }
}
