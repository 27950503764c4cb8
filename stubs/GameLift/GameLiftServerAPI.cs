// Stand-in for the Amazon GameLift server SDK (fleet host): no fleet is reached. It keeps the
// process registered by ProcessReady and the one game session in memory; StartGameSession, called by
// the launcher or a test, plays the fleet's part: it opens a session with the player session ids
// the clients will present and calls the process's OnStartGameSession. AcceptPlayerSession takes
// only those ids, each once. Between processes the fleet places sessions through FleetChannel.
using System.Collections.Generic;
using Aws.GameLift.Server.Model;

namespace Aws.GameLift.Server
{
    public static class GameLiftServerAPI
    {
        static readonly object s_lock = new object();
        static bool s_initialised;
        static ProcessParameters s_process;
        static GameSession s_gameSession;
        static bool s_gameSessionActive;
        static int s_nextGameSessionId = 1;
        static readonly HashSet<string> s_reservedPlayerSessions = new HashSet<string>();
        static readonly HashSet<string> s_acceptedPlayerSessions = new HashSet<string>();

        static GenericOutcome Succeeded()
        {
            return new GenericOutcome(null);
        }

        static GenericOutcome Failed(string errorMessage)
        {
            return new GenericOutcome(new GameLiftError(errorMessage));
        }

        public static GenericOutcome InitSDK()
        {
            lock (s_lock)
            {
                s_initialised = true;
                return Succeeded();
            }
        }

        public static GenericOutcome ProcessReady(ProcessParameters processParameters)
        {
            lock (s_lock)
            {
                if (!s_initialised)
                {
                    return Failed("InitSDK has not been called");
                }
                s_process = processParameters;
                FleetChannel.Listen(() => { lock (s_lock) { return s_process != null && s_gameSession == null ? s_process.Port : 0; } });
                return Succeeded();
            }
        }

        /// <summary>
        /// Stand-in only (the fleet's part): opens a game session on the ready process for the
        /// given player session ids and calls its OnStartGameSession on this thread.
        /// </summary>
        public static GenericOutcome StartGameSession(params string[] playerSessionIds)
        {
            ProcessParameters process;
            GameSession gameSession;
            lock (s_lock)
            {
                if (s_process == null)
                {
                    return Failed("no process is ready");
                }
                if (s_gameSession != null)
                {
                    return Failed("the process already holds game session " + s_gameSession.GameSessionId);
                }
                gameSession = new GameSession();
                gameSession.GameSessionId = "gsess-" + s_nextGameSessionId++;
                s_gameSession = gameSession;
                s_gameSessionActive = false;
                s_reservedPlayerSessions.Clear();
                s_acceptedPlayerSessions.Clear();
                s_reservedPlayerSessions.UnionWith(playerSessionIds);
                process = s_process;
            }
            process.OnStartGameSession(gameSession);
            return Succeeded();
        }

        public static GenericOutcome ActivateGameSession()
        {
            lock (s_lock)
            {
                if (s_gameSession == null)
                {
                    return Failed("no game session to activate");
                }
                s_gameSessionActive = true;
                return Succeeded();
            }
        }

        public static GenericOutcome AcceptPlayerSession(string playerSessionId)
        {
            lock (s_lock)
            {
                if (!s_gameSessionActive)
                {
                    return Failed("no active game session");
                }
                if (playerSessionId == null || !s_reservedPlayerSessions.Remove(playerSessionId))
                {
                    return Failed("player session " + playerSessionId + " is not reserved in " + s_gameSession.GameSessionId);
                }
                s_acceptedPlayerSessions.Add(playerSessionId);
                return Succeeded();
            }
        }

        public static GenericOutcome RemovePlayerSession(string playerSessionId)
        {
            lock (s_lock)
            {
                if (playerSessionId != null)
                {
                    s_acceptedPlayerSessions.Remove(playerSessionId);
                }
                return Succeeded();
            }
        }

        public static GenericOutcome TerminateGameSession()
        {
            lock (s_lock)
            {
                s_gameSession = null;
                s_gameSessionActive = false;
                s_reservedPlayerSessions.Clear();
                s_acceptedPlayerSessions.Clear();
                // The process is registered again by its own ProcessReady call.
                s_process = null;
                return Succeeded();
            }
        }

        /// <summary>
        /// Stand-in only (the fleet's record, which the host of the process reads): the process has said it
        /// ends (ProcessEnding); the host clears it as it starts the process anew.
        /// </summary>
        public static bool ProcessEnded { get; set; }

        public static GenericOutcome ProcessEnding()
        {
            lock (s_lock)
            {
                ProcessEnded = true;
                s_process = null;
                s_gameSession = null;
                s_gameSessionActive = false;
                s_reservedPlayerSessions.Clear();
                s_acceptedPlayerSessions.Clear();
                return Succeeded();
            }
        }
    }
}
