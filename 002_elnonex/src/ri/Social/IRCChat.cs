/*
 * Provides a chat service over a raw IRC connection on socket id 2, driven entirely by game
 * events. Connect opens the socket, and incoming TCP data is buffered, split into lines and
 * handled. This moves a handshake through NICK, PONG and USER until the server confirms the user's
 * mode. The service then marks itself connected and joins two fixed channels. JoinChannel queues
 * callbacks per channel until the server echoes the join, and Update polls the socket and
 * reconnects after a delay. Chat lines, local echoes of sent messages and downloaded history are
 * all turned into Social_ChatMessage events through PropagateMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Networking.Realtime;
using ELNONEX.Networking.Sockets;

namespace Ri.Social
{
    /// <summary>
    /// Gets its events through EventListener and is used through IChatService.
    /// </summary>
    public class IRCChat : EventListener, IChatService
    {
        //
        // Internal data
        //
        private class CallbackInfo
        {
            /// <summary>
            /// Callbacks waiting for one channel's JOIN, plus the largest history count any of them
            /// asked for.
            /// </summary>
            public List<Action<bool, ChatChannel>> callbacks;
            public int chatHistory;
        }

        /// <summary>
        /// Handshake steps: Connecting until a hostname NOTICE triggers NICK, then
        /// WaitingForNickPong until the first PING triggers USER, then Registering until the server
        /// reports the user's mode, then Done.
        /// </summary>
        private enum InternalState
        {
            None,
            Connecting,
            WaitingForNickPong,
            Registering,
            Done
        }

        //
        // Public Interface
        //
        public IRCChat()
        {
            // Created before the listeners are registered so GotSocketData always has a buffer.
            m_receivedData = new StringBuilder();

            ListenForEvent(EGameEvents.TCPData, GotSocketData);
            ListenForEvent(EGameEvents.Update, OnUpdate);
            ListenForEvent(EGameEvents.ApplicationQuit, OnAppQuit);
            ListenForEvent(EGameEvents.Social_ChatChannelHistoryDownloaded, OnGotChannelHistory);
        }

        public ChatServiceState getState()
        {
            return m_state;
        }

        /// <summary>
        /// QUIT is sent only over a connected socket. The state is then forced to NotConnected
        /// after OnDisconnected, so OnUpdate, which reconnects only from Disconnected, does not
        /// reconnect.
        /// </summary>
        public void Shutdown()
        {
            if (m_socket != null)
            {
                if (m_socket.GetState() == Socket.State.Connected)
                {
                    DoSend("QUIT\n");
                }
            }
            OnDisconnected();
            m_state = ChatServiceState.NotConnected;
        }

        public void Connect(long userId)
        {
            // Only a service in NotConnected or Disconnected starts a connection; calls while
            // connecting or connected are ignored.
            switch (m_state)
            {
                case ChatServiceState.NotConnected:
                case ChatServiceState.Disconnected:
                    break;
                default:
                    return;
            }

            //
            // Initialize internal variables
            //
            m_userId = userId;
            // The nick has the form "USER_<id>", which PropagateMessage parses back into a numeric
            // id.
            m_userName = string.Format("USER_{0}", m_userId);

            m_state = ChatServiceState.Connecting;
            m_internalState = InternalState.Connecting;

            // Id 2 must match the socketId filter in GotSocketData.
            m_socket = new Socket(2);

            // Host and port come from environment variables with fixed defaults; a non-numeric
            // GAME_CHAT_PORT makes int.Parse throw. A failed start goes through OnDisconnected, so
            // OnUpdate retries after the delay.
            if (!m_socket.Start(System.Environment.GetEnvironmentVariable("GAME_CHAT_HOST") ?? "irc.chat-server.example", int.Parse(System.Environment.GetEnvironmentVariable("GAME_CHAT_PORT") ?? "40201")))
            {
                OnDisconnected();
            }
        }

        public void SendMessage(string channelId, string message, Action<bool> callback = null)
        {
            // Line breaks become spaces so the text cannot end the IRC line early; DoSend does
            // nothing without a socket, yet the echo below is still scheduled.
            DoSend(String.Format("PRIVMSG #{0} :{1}\n", channelId, StripLineBreaks(message)));

            // Echoes the original, unstripped text as a local message after 0.1 s; a null sender
            // resolves to the local player's id.
            Services.Get<TimerManager>().Schedule(0.1f, timer =>
            {
                PropagateMessage(channelId, null, message);
            });
        }

        public void SendNickMessage(string userID, string message, Action<bool> callback = null)
        {
            // Addresses the nick directly, and the echo uses that nick in place of a channel id.
            string userName = string.Format("USER_{0}", userID);
            string msg = String.Format("PRIVMSG {0} :{1}\n", userName, StripLineBreaks(message));
            DoSend(msg);

            Services.Get<TimerManager>().Schedule(0.1f, timer =>
            {
                PropagateMessage(userName, null, message);
            });
        }

        public void JoinChannel(string channelId, Action<bool, ChatChannel> callback = null, int chatHistoryCountRequested = 15)
        {
            // A join before the handshake finishes fails at once with (false, null).
            if (m_state != ChatServiceState.Connected)
            {
                if (callback != null)
                {
                    callback(false, null);
                }
                return;
            }

            // Already joined: succeeds at once without sending JOIN.
            if (m_connectedChannels.Contains(channelId))
            {
                if (callback != null)
                {
                    callback(true, new ChatChannel(channelId));
                }
                return;
            }

            // Read before AddJoinChannelCallback, which creates the entry; a second caller for a
            // pending channel only queues its callback and sends no duplicate JOIN.
            bool alreadyCalled = m_joinChannelCallbacks.ContainsKey(channelId);
            AddJoinChannelCallback(channelId, callback, chatHistoryCountRequested);

            if (alreadyCalled)
            {
                return;
            }

            // Queued callbacks complete when the server echoes this JOIN in handleUserMessage, or
            // fail in OnDisconnected.
            DoSend(String.Format("JOIN #{0}\n", channelId));
        }

        public void GetCreateMatchChannelForRoomKey(string roomKey, Action<bool, ChatChannel> callback)
        {
            // Makes no network call; the callback runs synchronously with the built channel name.
            if (callback == null) { return; }

            var name = ChatChannel.getNameForCreateMatchForRoomKey(roomKey);
            callback(true, new ChatChannel(name));
        }

        public void LeaveChannel(string channelId)
        {
            if(!m_connectedChannels.Contains(channelId))
            {
                return;
            }

            // Removed locally before PART is sent; no reply from the server is awaited.
            m_connectedChannels.Remove(channelId);

            DoSend(String.Format("PART #{0}\n", channelId));
        }

        public ChatChannel GetConnectedChannel(string channelId)
        {
            // Returns a new ChatChannel object on each call.
            if (m_connectedChannels.Contains(channelId))
            {
                return new ChatChannel(channelId);
            }
            return null;
        }

        //
        // Internal
        //

        private void OnDisconnected()
        {
            // This timestamp starts the reconnect delay checked in OnUpdate.
            m_disconnectedTime = Timer.EpocTime();
            m_state = ChatServiceState.Disconnected;

            if (m_socket != null)
            {
                m_socket.Disconnect();
                m_socket = null;
            }

            // Drops any partial line so it cannot prefix data from the next connection.
            m_receivedData.Length = 0;
            m_connectedChannels.Clear();

            // Every pending join fails with (false, null); a callback that calls JoinChannel gets
            // an immediate failure, because the state is already Disconnected.
            foreach (var pair in m_joinChannelCallbacks)
            {
                CallbackInfo callbackInfo = pair.Value;
                for (int i = 0; i < callbackInfo.callbacks.Count; ++i)
                {
                    callbackInfo.callbacks[i](false, null);
                }
            }
            m_joinChannelCallbacks.Clear();

            // The event is sent only when an EventManager service is registered.
            if (Services.Has<EventManager>())
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.Social_ChatDisconnected);
            }
        }

        /// <summary>
        /// The first caller sets the history count and later callers can only raise it: requests of
        /// 15, 30 and then 5 leave 30. A null callback still creates the entry.
        /// </summary>
        private void AddJoinChannelCallback(string channelId, Action<bool, ChatChannel> callback, int chatHistoryCountRequested)
        {
            // add the callback info
            CallbackInfo callbackInfo = null;
            if (m_joinChannelCallbacks.ContainsKey(channelId))
            {
                callbackInfo = m_joinChannelCallbacks[channelId];
            }
            else
            {
                callbackInfo = new CallbackInfo();
                callbackInfo.callbacks = new List<Action<bool, ChatChannel>>();
                callbackInfo.chatHistory = chatHistoryCountRequested;
                m_joinChannelCallbacks[channelId] = callbackInfo;
            }

            if (callback != null)
            {
                callbackInfo.callbacks.Add(callback);
            }

            if (callbackInfo.chatHistory < chatHistoryCountRequested)
            {
                callbackInfo.chatHistory = chatHistoryCountRequested;
            }
        }

        //
        // Message from network
        //
        private void PropagateMessage(string channelId, string userIdStr, string msg, long time = 0L)
        {
            // A null sender means the local player. "USER_123" gives 123, a non-numeric suffix
            // leaves 0 because TryParse fails, and any other sender is dropped.
            long userId = 0;

            if (userIdStr == null)
            {
                userId = Services.Get<PlayerManager>().GetLocalPlayerUserID();
            }
            else if(userIdStr.StartsWith("USER_"))
            {
                Int64.TryParse(userIdStr.Substring(5), out userId);
            }
            else
            {
                return;
            }
            
            PropagateMessage(channelId, userId, msg, time);
        }

        private void PropagateMessage(string channelId, long userId, string msg, long time = 0L)
        {
            // A local counter that rises for every propagated message, including history, and is
            // never reset.
            ++lastMsgId;

            // A zero time means "now" and takes the server epoch time from RTAService.
            if (time == 0)
            {
                time = Services.Get<RTAService>().GetServerEpocTime();
            }
            
            var chatMsg = new GameEventTypes.ChatMessage
            {
                userId = userId,
                channelId = channelId,
                message = msg,
                messegeID = lastMsgId,
                createdTime = time
            };

            Services.Get<EventManager>().SendEvent(EGameEvents.Social_ChatMessage, chatMsg);
        }

        //
        // Event callbacks
        // 
        private EventResult GotSocketData(object evtData)
        {
            SocketDataReceived data = (SocketDataReceived)evtData;
            // Data from sockets other than this one's id 2 is ignored.
            if (data.socketId != 2)
            {
                return null;
            }

            // Socket data can split lines, so it is buffered and only complete lines are handled.
            m_receivedData.Append(data.message);
            parseNextMsg();

            return null;
        }

        private EventResult OnUpdate(object evtData)
        {
            // Socket.Update is polled every frame, and a NotConnected result resets the
            // connection.
            if (m_socket != null && m_socket.Update() == Socket.State.NotConnected)
            {
                RiDebug.LogError("[IRC] Disconnected from chat, socket disconnected");
                OnDisconnected();
            }
            if (m_state == ChatServiceState.Disconnected)
            {
                // A reconnect runs once RECONNECT_DELAY has passed in Timer.EpocTime's units; an
                // immediate connect failure resets the timestamp, so attempts stay spaced.
                long timeDiff = Timer.EpocTime() - m_disconnectedTime;
                if (timeDiff >= RECONNECT_DELAY)
                {
                    Connect(m_userId);
                }
            }
            return null;
        }

        private EventResult OnAppQuit(object evtData)
        {
            Shutdown();
            return null;
        }

        private EventResult OnGotChannelHistory(object evtData)
        {
            ELNONEX.HTTPRequests.GetChatChannelHistory.Data data = (ELNONEX.HTTPRequests.GetChatChannelHistory.Data)evtData;
            if (data == null || data.history == null)
            {
                return null;
            }

            // last message is the oldest
            for (int i = data.history.Length - 1; i >= 0; --i)
            {
                // Iterates backwards because the last element is the oldest, so messages are sent
                // oldest first.
                ELNONEX.HTTPRequests.GetChatChannelHistory.MessageData msg = data.history[i];
                try
                {
                    // Text is base64-encoded UTF-8. An entry that fails to decode or propagate is
                    // skipped, and a sender not of the form "USER_<id>" is dropped in
                    // PropagateMessage.
                    string text = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(msg.text));
                    PropagateMessage(data.channel, msg.sender, text, msg.Timestamp);
                }
                catch
                {
                    // this is ok
                }
            }

            return null;
        }

        //
        // Message handling
        //
        private void parseNextMsg()
        {
            // Handles each complete line in turn and strips carriage returns, leaving any
            // unfinished tail in the buffer. For example, "PING :x\r\nPIN" handles "PING :x" and
            // keeps "PIN".
            while (true)
            {
                String data = m_receivedData.ToString();
                int index = data.IndexOf('\n');
                if (index == -1)
                {
                    break;
                }

                // This an entire message
                String msg = data.Substring(0, index);
                // Removes the line and its '\n', so the next loop pass sees the following line.
                m_receivedData.Remove(0, index + 1);

                handleMsg(msg.Replace("\r", string.Empty));
            }
        }

        private void handleMsg(string msg)
        {
            RiDebug.LogFormat("[IRC] '{0}'", msg);

            if (msg[0] == ':')
            {
                // Lines prefixed with the fixed server name go to handleServerMessage, and all
                // other prefixed lines are treated as user messages. The check uses this literal,
                // not the GAME_CHAT_HOST value.
                if (msg.StartsWith(String.Format(":{0}", "irc.chat-server.example")))
                {
                    handleServerMessage(msg);
                }
                else
                {
                    handleUserMessage(msg);
                }
            }
            else if (msg.StartsWith("ERROR"))
            {
                RiDebug.LogErrorFormat(" [IRC] Disconnecting because of error: '{0}'", msg);
                OnDisconnected();
            }
            else if (msg.StartsWith("PING"))
            {
                // Replies with the token after the first ':'. The first PING seen while waiting
                // after NICK advances the handshake and sends USER, using the nick as both
                // username and real name.
                String[] split = msg.Split(':');
                DoSend(String.Format("PONG :{0}\r", split[1]));

                if (m_internalState == InternalState.WaitingForNickPong)
                {
                    m_internalState = InternalState.Registering;
                    DoSend(String.Format("USER {0} * * :{0}\n", m_userName));
                }
            }
        }

        /// <summary>
        /// While Connecting, only a NOTICE about the hostname lookup matters and it triggers NICK.
        /// After that, a throttle reply for a pending channel re-sends JOIN after 5 seconds.
        /// </summary>
        private void handleServerMessage(string msg)
        {
            if (m_internalState == InternalState.Connecting)
            {
                if (msg.Contains("NOTICE"))
                {
                    if (msg.Contains("Couldn't resolve your hostname")
                        || msg.Contains("Found your hostname"))
                    {
                        m_internalState = InternalState.WaitingForNickPong;
                        DoSend(String.Format("NICK {0}\n", m_userName));
                    }
                }
            }
            else if (msg.Contains("Please wait a while and try again"))
            {
                // The channel sits between the '#' and the last " :". For "... #Live_Public
                // :Please wait a while and try again", i1 lands after '#' and i2 at " :", giving
                // "Live_Public".
                int i1 = msg.IndexOf("#", StringComparison.Ordinal);
                i1++;
                int i2 = msg.LastIndexOf(" :", StringComparison.Ordinal);
                string channelId = msg.Substring(i1, i2 - i1);

                if (m_joinChannelCallbacks.ContainsKey(channelId))
                {
                    Services.Get<TimerManager>().Schedule(5f, timer =>
                    {
                        DoSend(String.Format("JOIN #{0}\n", channelId));
                    });

                }
                else
                {
                    RiDebug.LogErrorFormat("[IRC] '{0}'", msg);
                }
            }
        }

        /// <summary>
        /// Assumes the first character is '#'.
        /// </summary>
        private string scrubChannelName(string name)
        {
            // Drop the leading '#'
            return name.Substring(1);
        }

        /// <summary>
        /// Lines have the form ":nick!user@host CMD args". For ":USER_42!u@h PRIVMSG #Live_Public
        /// :hi" this gives sender "USER_42", command PRIVMSG, channel "Live_Public" and text "hi",
        /// which becomes user id 42.
        /// </summary>
        private void handleUserMessage(string message)
        {
            int i = message.IndexOf(' ');
            if (i == -1)
            {
                RiDebug.LogErrorFormat("[IRC] can't handle message '{0}'", message);
                return;
            }

            // Get username of the sender
            string userName = message.Substring(1, i - 1).Split('!')[0];
            // The sender's nick is the text between the leading ':' and '!'.
            bool isUs = userName == m_userName;

            // Strip out the user portion
            message = message.Substring(i + 1);

            // While registering, every line from this user's own nick stops here. Only a mode
            // ending in "+iwxG" or "+iwx" completes the handshake.
            if (isUs && m_internalState == InternalState.Registering)
            {
                if (message.EndsWith("+iwxG") || message.EndsWith("+iwx"))
                {
                    // Set to Connected before JoinChannel, which rejects calls in any other state.
                    m_state = ChatServiceState.Connected;
                    m_internalState = InternalState.Done;
                    // Joins Live_Public, then Live_Sys, and sends Social_ChatConnected after the
                    // second callback, whether or not either join succeeded.
                    JoinChannel("Live_Public", (bool success, ChatChannel channel) =>
                        {
                            JoinChannel("Live_Sys", (bool success2, ChatChannel channel2) =>
                                {
                                    Services.Get<EventManager>().SendEvent(EGameEvents.Social_ChatConnected);
                                });
                        });
                }
                return;
            }

            i = message.IndexOf(' ');
            if (i == -1)
            {
                RiDebug.LogErrorFormat("[IRC] can't handle message '{0}': no command", message);
                return;
            }

            string cmd = message.Substring(0, i);
            message = message.Substring(i + 1);

            // Do command specific stuff
            if (cmd == "PRIVMSG")
            {
                i = message.IndexOf(' ');
                if (i == -1)
                {
                    RiDebug.LogErrorFormat("[IRC] can't handle message '{0}': no channel", message);
                    return;
                }

                // This is a private message, for now just use the user         
                string channel = message.Substring(0, i);
                // A target without '#' is a direct message to this user. Its text keeps the
                // leading ':' because only channel messages strip it below.
                message = message.Substring(i + 1);
                if (channel.IndexOf("#") < 0)
                {
                    Hashtable data = new Hashtable {{"who", userName}, {"message", message}};

                    Services.Get<EventManager>().SendEvent(EGameEvents.Social_ChatNickMessage, data);
                    return;
                }

                // This is a PRIVMSG, strip the ':' to get the message
                i = message.IndexOf(':');
                if (i == -1)
                {
                    RiDebug.LogErrorFormat("[IRC] can't handle message '{0}': no message", message);
                    return;
                }

                message = message.Substring(i + 1);
                PropagateMessage(scrubChannelName(channel), userName, message);
            }
            else if (userName == m_userName && cmd == "JOIN")
            {
                // Us joining a channel
                i = message.IndexOf(':');
                // Only this user's own JOIN echoes reach here; other users' joins are ignored.
                if (i == -1)
                {
                    RiDebug.LogErrorFormat("[IRC] can't handle message '{0}': no channel to join", message);
                    return;
                }

                // Has the form :#Ri_TBD
                string channelId = scrubChannelName(message.Substring(i + 1));

                // Marked joined before the callbacks run, so GetConnectedChannel already finds it
                // inside them.
                m_connectedChannels.Add(channelId);
                ChatChannel channel = new ChatChannel(channelId);

                //see if anyone was waiting on this channel to continue
                if (m_joinChannelCallbacks.ContainsKey(channelId))
                {
                    // Every waiting callback succeeds, then the entry is removed. History is
                    // requested only when someone was waiting and asked for more than zero
                    // messages.
                    CallbackInfo callbackInfo = m_joinChannelCallbacks[channelId];
                    for (int j = 0; j < callbackInfo.callbacks.Count; ++j)
                    {
                        callbackInfo.callbacks[j](true, channel);
                    }
                    m_joinChannelCallbacks.Remove(channelId);

                    if (callbackInfo.chatHistory > 0)
                    {
                        ELNONEX.HTTPRequests.GetChatChannelHistory.Send(channelId, callbackInfo.chatHistory);
                    }
                }


                // Sent for every own join, including ones no JoinChannel call was waiting on.
                Services.Get<EventManager>().SendEvent(EGameEvents.Social_ChatJoinedChannel, channel);
            }
        }

        //
        // Socket methods
        //
        private void DoSend(string message)
        {
            // Sanity check
            if (m_socket == null)
            {
                // Without a socket, such as before Connect or after a disconnect, messages are
                // silently dropped.
                return;
            }

            m_socket.Send(message);
        }

        private static string StripLineBreaks(string text)
        {
            if (text == null)
            {
                return null;
            }

            // Null stays null. Both '\r' and '\n' become spaces, so "a\nb" is sent as "a b".
            return text.Replace("\r", " ").Replace("\n", " ");
        }

        //
        // Data
        //
        // Connection info
        private Socket m_socket;
        /// <summary>
        /// "USER_&lt;id&gt;", compared against message senders to recognize this user's own lines.
        /// </summary>
        private string m_userName;
        private long m_userId;
        /// <summary>
        /// Holds data received but not yet split into complete lines.
        /// </summary>
        private StringBuilder m_receivedData;

        // State tracking
        private ChatServiceState m_state;
        /// <summary>
        /// Tracks the handshake separately from the public ChatServiceState.
        /// </summary>
        private InternalState m_internalState;
        private HashSet<string> m_connectedChannels = new HashSet<string>();

        // JoinChannel call tracking
        private Dictionary<string, CallbackInfo> m_joinChannelCallbacks = new Dictionary<string, CallbackInfo>();

        /// <summary>
        /// Becomes each ChatMessage's messegeID.
        /// </summary>
        int lastMsgId = 0;

        private long m_disconnectedTime = 0;
        /// <summary>
        /// Compared with the difference between Timer.EpocTime values in OnUpdate.
        /// </summary>
        private const long RECONNECT_DELAY = 1000L;
    }
}
