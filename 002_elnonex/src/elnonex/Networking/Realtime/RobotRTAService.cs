/*
 * Runs one robot's realtime connection. The constructor takes a fresh socket id, creates the
 * socket and a message listener for it, and subscribes to socket events. The first OnUpdate starts
 * the connection, and a successful connect sends the robot's session token in an AUTH line. Each
 * OnUpdate then drains the listener's parsed messages into ParseMessage, which turns the
 * matchmaking topics into data objects for the public callbacks, and finally updates the socket.
 */
using System;
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.Networking.Sockets;
using ri.Data;

namespace ELNONEX.Networking.Realtime
{
    /// <summary>
    /// The realtime (RTA) line of one robot: its own socket, signed in with the robot's session, and
    /// the matchmaking messages addressed to it handed to the callbacks instead of sent as game
    /// events, so several robots can run beside the player's RTAService. Driven by OnUpdate.
    /// </summary>
    public class RobotRTAService
    {
        /// <summary>
        /// Socket ids handed to robots start after the ids the game's own sockets use.
        /// </summary>
        private static int m_nextSocketId = Ids.IRC_Socket + 1;

        private EventListener m_evtListener;
        /// <summary>
        /// OnDataReceived feeds received socket text into this listener, and OnUpdate takes the
        /// finished messages out of it.
        /// </summary>
        private RobotMsgListener m_msgListener;
        private Sockets.Socket m_socket;
        private int m_socketId;
        private string m_sessionToken;
        /// <summary>
        /// The first OnUpdate sets this, so the socket is started only once.
        /// </summary>
        private bool m_started;

        /// <summary>
        /// Each callback is optional; a topic whose callback is unset is parsed and then dropped.
        /// </summary>
        public Action<MatchMakerTeamInvitation> OnMatchMakerTeamInvitationCb;
        public Action<MatchmakingPending> OnMatchmakingMatchPendingCb;
        public Action<MatchmakingMatchReady> OnMatchmakingMatchReadyCb;

        public RobotRTAService(string sessionToken)
        {
            m_sessionToken = sessionToken;
            // The post-increment gives the first robot IRC_Socket + 1, the next IRC_Socket + 2,
            // and so on. The id ties this socket, its listener and its connect events together.
            m_socketId = m_nextSocketId++;
            m_socket = new Sockets.Socket(m_socketId);
            m_msgListener = new RobotMsgListener(m_socketId);

            m_evtListener = new EventListener();
            // These subscriptions are game-wide: data events of every socket arrive here, and all
            // of them are passed on to the listener.
            m_evtListener.ListenForEvent(EGameEvents.SOCKET_DATA_RECEIVED, OnDataReceived);
            m_evtListener.ListenForEvent(EGameEvents.SOCKET_CONNECTED, OnConnected);
        }

        /// <summary>
        /// Connects on the first call, then hands on the messages received and reads the socket.
        /// </summary>
        public void OnUpdate()
        {
            if (!m_started)
            {
                m_started = true;
                // Host and port come from GAME_RTA_HOST and GAME_RTA_PORT and fall back to
                // built-in values when unset. A port value that is not an integer makes int.Parse
                // throw.
                m_socket.Start(System.Environment.GetEnvironmentVariable("GAME_RTA_HOST") ?? "realtime.game.example", int.Parse(System.Environment.GetEnvironmentVariable("GAME_RTA_PORT") ?? "30201"));
            }

            Message msg;
            // Every message completed so far is handed on before the socket is read this frame.
            while (m_msgListener.TakeNextMessage(out msg))
            {
                ParseMessage(msg);
            }

            m_socket.Update();
        }

        EventResult OnDataReceived(object evtData)
        {
            m_msgListener.GotData((SocketDataReceived)evtData);
            return null;
        }

        EventResult OnConnected(object evtData)
        {
            SocketConnectedEvent socketEvent = (SocketConnectedEvent)evtData;
            // Connect events of other sockets, and failed attempts, are ignored.
            if (socketEvent.socketId == m_socketId && socketEvent.didConnect)
            {
                // The AUTH line ends in a newline and carries the session token given to the
                // constructor.
                m_socket.Send(string.Format("AUTH {0} {1}\n", "YOUR_PRODUCT_ID", m_sessionToken));
            }
            return null;
        }

        void ParseMessage(Message msg)
        {
            Dictionary<string, object> data = msg.Payload as Dictionary<string, object>;
            // Only messages with category "me" and a dictionary payload are handled; any other
            // topic falls through the switch with no effect.
            if (msg.Category != "me" || data == null)
            {
                return;
            }

            switch (msg.Topic)
            {
                case "matchmaking_team_invitation":
                    {
                        MatchMakerTeamInvitation mmInvite = new MatchMakerTeamInvitation();
                        if (data.ContainsKey("invitedBy"))
                        {
                            // A key that is absent leaves its field at the type's default.
                            mmInvite.invitedBy = Convert.ToInt32(data["invitedBy"]);
                        }
                        if (data.ContainsKey("teamSize"))
                        {
                            mmInvite.teamSize = Convert.ToInt32(data["teamSize"]);
                        }
                        if (OnMatchMakerTeamInvitationCb != null)
                        {
                            OnMatchMakerTeamInvitationCb(mmInvite);
                        }
                    }
                    break;
                case "matchmaking_match_pending":
                    {
                        MatchmakingPending mmPending = new MatchmakingPending();
                        if (data.ContainsKey("matchId"))
                        {
                            mmPending.matchId = (string)data["matchId"];
                        }
                        if (OnMatchmakingMatchPendingCb != null)
                        {
                            OnMatchmakingMatchPendingCb(mmPending);
                        }
                    }
                    break;
                case "matchmaking_match":
                    {
                        MatchmakingMatchReady mmMatchReady = new MatchmakingMatchReady();
                        if (data.ContainsKey("host"))
                        {
                            mmMatchReady.host = (string)data["host"];
                        }
                        if (data.ContainsKey("port"))
                        {
                            mmMatchReady.port = Convert.ToInt32(data["port"]);
                        }
                        if (data.ContainsKey("sides"))
                        {
                            // sides is an array of sides, each an array of player dictionaries,
                            // and only each player's userId is kept. For example,
                            // [[{userId:5}],[{userId:9}]] gives two sides of one player each.
                            mmMatchReady.sides = Array.ConvertAll((object[][])data["sides"], side => Array.ConvertAll(side, player => new sidesData { userId = Convert.ToInt32(((Dictionary<string, object>)player)["userId"]) }));
                        }
                        if (OnMatchmakingMatchReadyCb != null)
                        {
                            OnMatchmakingMatchReadyCb(mmMatchReady);
                        }
                    }
                    break;
            }
        }
    }
}
