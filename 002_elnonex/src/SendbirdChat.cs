/*
 * Wraps the SendBird SDK as a static chat layer for the game: it logs a user in, enters an open
 * channel named Live as the public chat, caches the user's group channels, and turns SDK callbacks
 * into game events through EventManager. Connect registers game-event listeners, and on success it
 * installs one channel handler, enters the public channel and fetches group channels with their
 * recent messages and metadata. Public and group channels share one dictionary keyed by channel
 * url, with each entry's metadata mirrored in a CachedChannel. SetCurChannel picks the channel
 * that SendGroupMessage writes to. Metadata changes travel between clients as a typing-status
 * signal: UpdateMetaData ends typing, and OnTypingStatusUpdated on other clients refetches the
 * metadata and raises change events.
 */
using System.Collections.Generic;
using UnityEngine;
using SendBird;
using System.Text.RegularExpressions;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

public class SendbirdChat : MonoBehaviour
{
    /// <summary>
    /// Created by Connect only while it is null, so the name-changed and send-message listeners are
    /// registered a single time even when Connect is retried.
    /// </summary>
    static GameEventListener m_gel;

    /// <summary>
    /// True once the public Live channel has been entered. HandleSendMessage and OnNameChanged use
    /// it to choose between sending or dropping, and between reconnecting or renaming.
    /// </summary>
    public static bool IsConnected { get { return m_connected; } }

    /// <summary>
    /// Keys of channel metadata mirrored in CachedChannel. Display name and owner id are plain
    /// strings, and the kicked-out users value is a comma-separated id list read by
    /// IsKickedOutUser.
    /// </summary>
    public const string META_KEY_DISPLAY_NAME = "displayName";
    public const string META_KEY_OWNER_ID = "ownerId";
    public const string META_KEY_KICKED_OUT_USERS = "kickedOutUsers";
    /// <summary>
    /// Start of every group channel url; the rest is the id a room link carries.
    /// </summary>
    public const string CHAT_CHANNEL_PREFIX = "sendbird_group_channel_";

    #region Variables
    /// <summary>
    /// Set by ConnectToPublicChan, and again by GetNewMesseges, to the open channel named Live.
    /// HandleSendMessage sends public messages through it.
    /// </summary>
    static private OpenChannel m_publicChannel = null;
    /// <summary>
    /// Stays null until CreateSystemChannel succeeds, and SendMessageToSystemChannel does nothing
    /// while it is null.
    /// </summary>
    static private OpenChannel m_systemChannel = null;

    static bool m_connected = false;

    /// <summary>
    /// A new handler is created on each successful connect. It routes incoming messages, member
    /// joins and leaves, and typing updates into this class.
    /// </summary>
    static SendBirdClient.ChannelHandler m_channelHandler = null;


    private void Awake()
    {
            // The dispatcher is bound to this GameObject and its coroutine is started before Init,
            // so a dispatcher is already running when the SDK is first used.
            SendBirdClient.SetupUnityDispatcher(gameObject);

            StartCoroutine(SendBirdClient.StartUnityDispatcher);

            SendBirdClient.Init("YOUR_SENDBIRD_APP_ID");
    }

	#endregion
	#region Connect to Sendbird
    /// <summary>
    /// Holds the last name passed through FilterUsername. Connect logs in with it as the SendBird
    /// user id, and UpdateName then reuses the same field for the nickname.
    /// </summary>
    static string chatName = "YOU";

    /// <summary>
    /// Guards Connect against a second attempt while one is pending. It is cleared on each failure
    /// path and at the end of the success callback.
    /// </summary>
    static bool m_isConnecting = false;

	// initialize to appchat
	public static void InitSendbird ()
	{
		// Clearing both flags lets the next Connect call go through even when an earlier attempt
		// left IsConnected or the pending flag set.
		m_isConnecting = false;
		m_connected = false;
	}


    /// <summary>
    /// Disconnects with an empty callback and tears down the game-event listener.
    /// </summary>
    public static void Destroy()
    {
        SendBirdClient.Disconnect(OnDisconnect);

        if (m_gel != null) m_gel.Destroy();
    }


    private static void OnDisconnect()
    {
    }

    /// <summary>
    /// The key set fetched for each group channel after connecting and again on every typing-status
    /// update.
    /// </summary>
    public static List<string> metaKeys = new List<string>(){META_KEY_DISPLAY_NAME, META_KEY_OWNER_ID, META_KEY_KICKED_OUT_USERS};

    /// <summary>
    /// Starts an asynchronous login and returns at once if already connected or connecting. The
    /// listeners are registered before the username check, so an attempt with an empty id still
    /// leaves OnNameChanged in place to retry once the profile has a name.
    /// </summary>
    public static void Connect(string userName)    // user id
    {
        if (IsConnected || m_isConnecting) return;

        m_isConnecting = true;

        if (m_gel == null)
        {
            m_gel = new GameEventListener();

            m_gel.ListenForEvent(EGameEvents.Lobby_PlayerNameChanged, OnNameChanged);
            m_gel.ListenForEvent(EGameEvents.Chat_SendMessage, HandleSendMessage);
        }

        if (string.IsNullOrEmpty(userName))
        {
            RiDebug.LogError("bad username");
            m_isConnecting = false;
            return;
        }

        chatName = FilterUsername(userName);

        // The callback sets things up in order: the channel handler first, so messages that arrive
        // during the later steps already reach PropagateMessage, then the public channel, then
        // group channels, and last the nickname.
        SendBirdClient.Connect(chatName, (User user, SendBirdException e) => {
            if (e != null)
            {
                RiDebug.LogWarning("[Chat] SendBird initialization FAILED");

                // Clearing the flag on failure lets a later Connect call retry.
                m_isConnecting = false;
                return;
            }

            m_channelHandler = new SendBirdClient.ChannelHandler();
            m_channelHandler.OnMessageReceived = (BaseChannel baseChannel, BaseMessage baseMessage) => {
                PropagateMessage(baseMessage);
            };
            m_channelHandler.OnUserJoined = OnUserJoinedGroupChannel;
            m_channelHandler.OnUserLeft = OnUserLeftGroupChannel;
            m_channelHandler.OnTypingStatusUpdated = OnTypingStatusUpdated;
            SendBirdClient.AddChannelHandler("some id here", m_channelHandler);

            ConnectToPublicChan();

            FetchGroupChannels(FetchGroupChannelsResponse);

            // Login used the id passed to Connect; the displayed nickname is then set from the
            // local player's name.
            UpdateName(Services.Get<PlayerManager>().GetLocalPlayer().Name);

            // The pending flag clears here, before ConnectToPublicChan's callbacks have finished,
            // so IsConnected can still be false at this point.
            m_isConnecting = false;
        });
    }

    /// <summary>
    /// Sets the SendBird nickname to the filtered name, with an empty second argument. chatName
    /// changes locally even when the server call fails, and that failure is only logged.
    /// </summary>
    public static void UpdateName(string name)
    {
        chatName = FilterUsername(name);

        SendBirdClient.UpdateCurrentUserInfo(chatName, string.Empty, (SendBirdException e1) => {
            if (e1 != null)
                {
                    RiDebug.LogWarning("[Chat] SendBird change nick FAILED");
                }
            });
    }

    #endregion
    #region Open Channel 

        /// <summary>
        /// Returns the first channel whose name is exactly Live (case-sensitive), or null. For
        /// channels named live, Live and Live, it returns the second entry.
        /// </summary>
        static OpenChannel GetCachedChannels(List<OpenChannel> channels)
        {
            for (int i = 0; i < channels.Count; ++i)
            {
                if (channels[i].Name.Equals("Live")) return channels[i];
            }
            return null;
        }

        /// <summary>
        /// Only the first page returned by one Next call is searched for Live. IsConnected drops to
        /// false first and rises again only after Enter succeeds, so HandleSendMessage drops
        /// messages during the lookup.
        /// </summary>
        static void ConnectToPublicChan()
        {
            m_connected = false;

            OpenChannelListQuery query = OpenChannel.CreateOpenChannelListQuery();
            query.Next((List<OpenChannel> channels, SendBirdException e) =>
            {
                if (e != null)
                {
                    RiDebug.LogWarning("[Chat] SendBird couldn't get open channels");
                    return;
                }

                if (channels.Count == 0)
                {
                    RiDebug.LogWarning("[Chat] SendBird no open channels available");
                    return;
                }

                m_publicChannel = GetCachedChannels(channels);
                if (m_publicChannel == null)
                {
                    RiDebug.LogWarning("[Chat] couldn't  find channel");
                    return;
                }

                m_publicChannel.Enter((SendBirdException e2) =>
                {
                    if (e2 != null)
                    {
                        RiDebug.LogWarning("[Chat] SendBird failed to connect to channel");
                        return;
                    }

                    PreviousMessageListQuery prevMessageListQuery = m_publicChannel.CreatePreviousMessageListQuery();

                    // Loads up to 30 earlier messages. The loop walks the list from its last
                    // element to its first, so with reverse set (newest first) the game receives
                    // them oldest first. For example, the list [c, b, a] with c newest propagates
                    // a, then b, then c.
                    prevMessageListQuery.Load(30, true, (List<BaseMessage> messages, SendBirdException e3) =>
                     {
                         if (e3 != null)
                         {
                             RiDebug.LogWarning("[Chat] SendBird failed to get previous messages for channel");
                             return;
                         }

                         for(int i = 0; i < messages.Count; i++)
                         {
                             PropagateMessage(messages[messages.Count - 1 - i]);
                         }
                     });
                    // This is set right after the history load starts, not inside its callback, so
                    // Chat_Initialized can go out before the old messages arrive.
                    m_connected = true;

                    // The public channel joins the same url-keyed cache as the group channels.
                    CachedChannel cachedChannel = new CachedChannel();
                    cachedChannel.channel = m_publicChannel;

                    AddCachedChannel(cachedChannel);

                    Services.Get<EventManager>().SendEvent((int)EGameEvents.Chat_Initialized);
                });
            });
        }

        /// <summary>
        /// Start point for GetNewMesseges. HandleSendMessage sets it to 1000 below the sent
        /// message's CreatedAt, so the query window includes that message.
        /// </summary>
        static long time_stamps = 0;
        /// <summary>
        /// Repeats ConnectToPublicChan's Live lookup and Enter, replacing m_publicChannel. It then
        /// asks a MessageListQuery for up to 40 messages, with time_stamps as the starting
        /// timestamp, and propagates them from the list's end to its start. It does not touch
        /// IsConnected or the cache.
        /// </summary>
        static void GetNewMesseges()
        {

            OpenChannelListQuery query = OpenChannel.CreateOpenChannelListQuery();
            query.Next((List<OpenChannel> channels, SendBirdException e) =>
             {
                 if (e != null)
                 {
                     RiDebug.LogWarning("[Chat] SendBird couldn't get open channels");
                     return;
                 }

                 if (channels.Count == 0)
                 {
                     RiDebug.LogWarning("[Chat] SendBird no open channels available");
                     return;
                 }
                 m_publicChannel = GetCachedChannels(channels);

                 
                 if (m_publicChannel == null)
                 {
                     RiDebug.LogWarning("[Chat] couldn't  find channel");
                     return;
                 }              

                 m_publicChannel.Enter((SendBirdException e2) =>
                 {
                     if (e2 != null)
                     {
                         RiDebug.LogWarning("[Chat] SendBird failed to connect to channel");
                         return;
                     }

                     MessageListQuery messageListQuery = m_publicChannel.CreateMessageListQuery();
                     messageListQuery.Next(time_stamps, 40, true, (List<BaseMessage> list, SendBirdException e3) =>
                     {
                         if (e3 != null)
                         {
                             RiDebug.LogWarning("[Chat] SendBird failed to get previous messages for channel");
                             return;
                         }

                         for (int i = 0; i < list.Count; i++)
                         {
                             PropagateMessage(list[list.Count - 1 - i]);
                         }
                     });
                 });
             });
        }
        #endregion

        #region Handle Incoming Message
        /// <summary>
        /// When already connected, only the nickname changes; the connection keeps the user id it
        /// logged in with.
        /// </summary>
        static EventResult OnNameChanged(object data)
        {
            if (!IsConnected)
            {
            // Connect with new username if we haven't connected yet, this can happen when
            // you have a blank profile (first time)
            InitSendbird();
                Connect(Services.Get<PlayerManager>().GetLocalPlayer().UserId.ToString());
            }
            else
            {
                UpdateName(Services.Get<PlayerManager>().GetLocalPlayer().Name);
            }

            return null;
        }
	#endregion

	#region Send Message
    /// <summary>
    /// The event data must be a GameEventTypes.ChatMessage, or the cast throws. Before IsConnected
    /// turns true, the message is dropped without a log.
    /// </summary>
    static EventResult HandleSendMessage(object eventData)
	{
		GameEventTypes.ChatMessage data = (GameEventTypes.ChatMessage)eventData;

		if (!IsConnected) return null;

		m_publicChannel.SendUserMessage(data.message, (UserMessage userMessage, SendBirdException e) => {
			if (e != null)
			{
				RiDebug.LogWarning("[Chat] SendBird failed to send the message");
				return;
			}
			// The sent message is not propagated directly. It comes back through GetNewMesseges,
			// whose query starts 1000 before its CreatedAt; for example, a CreatedAt of 5000 gives
			// a start of 4000.
			time_stamps = userMessage.CreatedAt - 1000;
			GetNewMesseges();
		});
		return null;
	}

    /// <summary>
    /// Only user messages reach the game; other message kinds are dropped. The sender's user id
    /// must parse as a long, or long.Parse throws.
    /// </summary>
    private static void PropagateMessage(BaseMessage msg)
    {
        UserMessage userMessage = msg as UserMessage;
        if (userMessage == null)
        {
            return;
        }

        PropagateMessage(userMessage.ChannelUrl, userMessage.MessageId, long.Parse(userMessage.Sender.UserId), userMessage.Sender.Nickname, userMessage.Message, userMessage.CreatedAt);
    }

    /// <summary>
    /// Raises Chat_ReceivedMessage. The channelName field carries the channel url, which is the key
    /// used by the cache.
    /// </summary>
    private static void PropagateMessage(string channelId, long messegeID, long userId, string sender, string msg, long time)
    {
        Services.Get<EventManager>().SendEvent((int)EGameEvents.Chat_ReceivedMessage, new GameEventTypes.ChatMessage()
        { userId = userId, messegeID = messegeID, channelName = channelId, playerName = sender, message = msg, createdTime = time });
    }
    #endregion

    #region Utils
    /// <summary>
    /// Returns the name unchanged. Connect and UpdateName both pass names through here.
    /// </summary>
    static string FilterUsername(string name)
    {
        return name;
    }

    #endregion

    #region Group Chat
        private static GroupChannel m_curGroupChannel = null;
        private static List<GroupChannel> m_groupChannels = new List<GroupChannel>();
        /// <summary>
        /// Creates a group channel with the given members and true as the second argument. On
        /// success the channel is cached and handed to ChatManager before the optional callback
        /// runs, so the callback can look it up by url. A failure is logged and the callback is
        /// skipped.
        /// </summary>
        public static void CreateGroupChannel(List<string> p_userIds, System.Action<GroupChannel> p_cb = null)
        {
            GroupChannel.CreateChannelWithUserIds(p_userIds, true, (GroupChannel groupChannel, SendBirdException e) =>
            {
                if (e != null)
                {
                    RiDebug.LogError("[Chat] Create Group Channel failed. errMsg=" + e.Message);
                    return;
                }

                CachedChannel cachedChannel = new CachedChannel();
                cachedChannel.channel = groupChannel;

                AddCachedChannel(cachedChannel);

                if (p_cb != null)
                {
                    p_cb(groupChannel);
                }
            });
        }

    /// <summary>
    /// Lists the user's group channels from a single Next call, including channels with no
    /// messages. It caches each one and only then calls back, so FetchGroupChannelsResponse finds
    /// every url in the cache when it fetches metadata. A failure is logged and the callback is
    /// skipped.
    /// </summary>
    private static void FetchGroupChannels(System.Action<List<GroupChannel>> successCallback)
    {
        GroupChannelListQuery query = GroupChannel.CreateMyGroupChannelListQuery();
        query.IncludeEmpty = true;
        query.Next((List<GroupChannel> list, SendBirdException e) =>
        {
            if (e != null)
            {
                RiDebug.LogError("FetchGroupChannels failed. errorMsg=" + e.Message);
                return;
            }

            for (int i = 0; i < list.Count; i++)
            {
                CachedChannel cachedChannel = new CachedChannel();
                cachedChannel.channel = list[i];

                AddCachedChannel(cachedChannel);
            }

            if (successCallback != null)
            {
                successCallback(list);
            }
        });
    }

    /// <summary>
    /// Sends only when the channel chosen by SetCurChannel is a group channel. On success, the sent
    /// message is raised as a received message, so the game shows it like an incoming one.
    /// </summary>
    public static void SendGroupMessage(GameEventTypes.ChatMessage msg)
    {
        if (m_curChannel != null && m_curChannel.IsGroupChannel())
        {
            m_curChannel.SendUserMessage(msg.message, (SendBird.UserMessage userMessage, SendBirdException e) => {
                if (e != null)
                {
                    RiDebug.LogWarning("[Chat] SendBird failed to send the message");
                    return;
                }

                PropagateMessage(userMessage);
            });
        }else{
            RiDebug.LogWarning("[Chat] Current channel is not group channel or not exists.");
        }
    }

    /// <summary>
    /// Calls back with one page of the public channel's participants. While the public channel is
    /// unset, nothing happens and the callback never runs.
    /// </summary>
    public static void GetPublicChannelUsers(System.Action<List<SendBird.User>> callback)
        {
            if(m_publicChannel!=null)
            {
                UserListQuery query = m_publicChannel.CreateParticipantListQuery();
                query.Next((List<SendBird.User> list, SendBirdException e) =>
                {
                    if (e != null)
                    {
                        RiDebug.LogError("[Chat] Request participant failed! code=" + e.Message);
                        return;
                    }
                    if (callback != null)
                    {
                        callback(list);
                    }
                });
            }
        }

        /// <summary>
        /// Pairs a channel with a local copy of its metadata. Lookups return an empty string for
        /// missing keys, so to callers an absent value looks the same as an empty one.
        /// </summary>
        public class CachedChannel
        {
            public BaseChannel channel;
            public Dictionary<string, string> metaDatas = new Dictionary<string, string>();

            public string GetOwnerId()
            {
                if (metaDatas.ContainsKey(META_KEY_OWNER_ID))
                {
                    return metaDatas[META_KEY_OWNER_ID];
                }
                return string.Empty;
            }

            public string GetDisplayName()
            {
                if (metaDatas.ContainsKey(META_KEY_DISPLAY_NAME))
                {
                    return metaDatas[META_KEY_DISPLAY_NAME];
                }
                return string.Empty;
            }

            /// <summary>
            /// Checks for an exact match in the comma-split list. With "12,34", "34" is kicked out
            /// and "3" is not. With "12, 34" the entry is " 34", so "34" does not match.
            /// </summary>
            public bool IsKickedOutUser(string userId)
            {
                if (metaDatas.ContainsKey(META_KEY_KICKED_OUT_USERS))
                {
                    var userList = new List<string>(metaDatas[META_KEY_KICKED_OUT_USERS].Split(','));
                    return userList.Contains(userId);
                }

                return false;
            }

            /// <summary>
            /// Merges the map into the copy: keys in map overwrite or add entries, and keys absent
            /// from map keep their old values.
            /// </summary>
            public void UpdateMetaDatas(Dictionary<string, string> map)
            {
                foreach (var pair in map)
                {
                    metaDatas[pair.Key] = pair.Value;
                }
            }

            public string GetMetaData(string key)
            {
                if (metaDatas.ContainsKey(key))
                {
                    return metaDatas[key];
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Url-keyed cache of public and group channels. AddCachedChannel overwrites any entry that
        /// has the same url.
        /// </summary>
        private static Dictionary<string, CachedChannel> m_cachedChannels = new Dictionary<string, CachedChannel>();
        /// <summary>
        /// The channel SendGroupMessage sends to; it is changed only through SetCurChannel.
        /// </summary>
        private static BaseChannel m_curChannel = null;
        private static CachedChannel m_curCachedChannel = null;

        /// <summary>
        /// Returns the dictionary itself, not a copy, so callers see later changes and can change
        /// the cache.
        /// </summary>
        public static Dictionary<string, CachedChannel> GetCachedChannels()
        {
            return m_cachedChannels;
        }

        /// <summary>
        /// Clears the selection first, so an id missing from the cache leaves no current channel
        /// rather than the previous one.
        /// </summary>
        public static void SetCurChannel(string channelId)
        {
            m_curChannel = null;
            m_curCachedChannel = null;
            if (m_cachedChannels.ContainsKey(channelId))
            {
                m_curChannel = m_cachedChannels[channelId].channel;
                m_curCachedChannel = m_cachedChannels[channelId];
            }
        }

        public static BaseChannel GetCurChannel()
        {
            return m_curChannel;
        }

        public static CachedChannel GetCurCachedChannel()
        {
            return m_curCachedChannel;
        }
        /// <summary>
        /// Runs after FetchGroupChannels has cached every channel. For each channel it loads 30
        /// earlier messages, propagated oldest first as in ConnectToPublicChan, and fetches the
        /// metaKeys values with no callback, so only the change events fire.
        /// </summary>
        private static void FetchGroupChannelsResponse(List<GroupChannel> channels)
        {
            GroupChannel channel = null;
            for (int i = 0; i < channels.Count; i++)
            {
                channel = channels[i];

                PreviousMessageListQuery prevMessageListQuery = channel.CreatePreviousMessageListQuery();
                prevMessageListQuery.Load(30, true, (List<BaseMessage> messages, SendBirdException e) =>
                {
                    if (e != null)
                    {
                        RiDebug.LogError("[Chat] Get previous message failed. errMsg=" + e.Message);
                        return;
                    }

                    for (int j = 0; j < messages.Count; j++)
                    {
                        PropagateMessage(messages[messages.Count - 1 - j]);
                    }
                });

                FetchMetaData(channel.Url, metaKeys, null);
            }

        }
        /// <summary>
        /// For an unknown or non-group id this does nothing and never calls back. The cache entry
        /// is removed only after the server confirms the leave.
        /// </summary>
        public static void LeaveGroupChannel(string channelId, System.Action successCallback)
        {
            if (m_cachedChannels.ContainsKey(channelId))
            {
                BaseChannel curChannel = m_cachedChannels[channelId].channel;
                if (curChannel.IsGroupChannel())
                {
                    (curChannel as GroupChannel).Leave((SendBirdException e) =>
                    {
                        if (e != null)
                        {
                            RiDebug.LogError("[Chat] Leave Group Channel failed! errMsg=" + e.Message);
                            return;
                        }

                        m_cachedChannels.Remove(channelId);

                        if (successCallback != null)
                        {
                            successCallback();
                        }
                    });
                }
            }
        }

    /// <summary>
    /// Every cached channel is also handed to ChatManager by url, including when an existing url is
    /// added again.
    /// </summary>
    private static void AddCachedChannel(CachedChannel cachedChannel)
    {
        m_cachedChannels[cachedChannel.channel.Url] = cachedChannel;
        Services.Get<ChatManager>().SetChannel(cachedChannel.channel.Url);
    }

    /// <summary>
    /// Returns null for an unknown id. The Find methods and metadata calls all take the channel url
    /// as the id.
    /// </summary>
    public static CachedChannel FindCachedChannel(string id)
        {
            if (m_cachedChannels.ContainsKey(id))
            {
                return m_cachedChannels[id];
            }
            return null;
        }

        public static GroupChannel FindGroupChannel(string id)
        {
            CachedChannel cachedChannel = FindCachedChannel(id);
            if (cachedChannel != null && cachedChannel.channel != null && cachedChannel.channel.IsGroupChannel())
            {
                return cachedChannel.channel as GroupChannel;
            }
            return null;
        }

        public static BaseChannel FindChannel(string id)
        {
            if (m_cachedChannels.ContainsKey(id))
                return m_cachedChannels[id].channel;
            return null;
        }

        public static OpenChannel GetPublicChannel()
        {
            return m_publicChannel;
        }

    /// <summary>
    /// For a known channel, the cached object is replaced by the updated one and
    /// Chat_GroupMemberJoined fires. An unknown channel is cached and handed to ChatManager, then
    /// Chat_GroupChannelAdd fires. Both events carry a GroupChannelMemberJoined payload.
    /// </summary>
    private static void OnUserJoinedGroupChannel(GroupChannel groupChannel, User user)
    {
        if (m_cachedChannels.ContainsKey(groupChannel.Url))
        {
            m_cachedChannels[groupChannel.Url].channel = groupChannel;

            Services.Get<EventManager>().SendEvent((int)EGameEvents.Chat_GroupMemberJoined, new GameEventTypes.GroupChannelMemberJoined()
            { groupChannel = groupChannel, user = user });
        }
        else
        {
            CachedChannel cachedChannel = new CachedChannel();
            cachedChannel.channel = groupChannel;

            AddCachedChannel(cachedChannel);

            Services.Get<EventManager>().SendEvent((int)EGameEvents.Chat_GroupChannelAdd, new GameEventTypes.GroupChannelMemberJoined()
            { groupChannel = groupChannel, user = user });
        }
    }

    /// <summary>
    /// Handles only cached channels. The entry is refreshed but kept, and Chat_GroupMemberQuit
    /// reuses the GroupChannelMemberJoined payload type.
    /// </summary>
    private static void OnUserLeftGroupChannel(GroupChannel groupChannel, User user)
    {
        if (m_cachedChannels.ContainsKey(groupChannel.Url))
        {
            m_cachedChannels[groupChannel.Url].channel = groupChannel;

            Services.Get<EventManager>().SendEvent((int)EGameEvents.Chat_GroupMemberQuit, new GameEventTypes.GroupChannelMemberJoined()
            { groupChannel = groupChannel, user = user });
        }
    }

    /// <summary>
    /// Receiving end of SendMetaDataChanged: a typing-status change triggers a metadata refetch,
    /// and FetchMetaData raises events for a changed name or kicked-out list.
    /// </summary>
    private static void OnTypingStatusUpdated(GroupChannel groupChannel)
    {
        FetchMetaData(groupChannel.Url, metaKeys, null);
    }

    public delegate void MetaDataCallback(Dictionary<string, string> map);

    /// <summary>
    /// Unlike UpdateMetaData, the result is not merged into the cache and no typing signal goes
    /// out. An unknown channel or a failed call ends with no log and no callback.
    /// </summary>
    public static void CreateMetaData(string channelId, Dictionary<string, string> datas, MetaDataCallback successCallback)
    {
        CachedChannel cachedChannel = FindCachedChannel(channelId);
        if (cachedChannel != null)
        {
            cachedChannel.channel.CreateMetaData(datas, (Dictionary<string, string> map, SendBirdException e) =>
            {
                if (e != null)
                {
                    return;
                }

                if (successCallback != null)
                {
                    successCallback(map);
                }
            });
        }
    }

    /// <summary>
    /// On success the steps run in order: merge into the cache, run the callback, then end typing
    /// so other clients refetch. No change events are raised here.
    /// </summary>
    public static void UpdateMetaData(string channelId, Dictionary<string, string> datas, MetaDataCallback successCallback)
    {
        CachedChannel cachedChannel = FindCachedChannel(channelId);
        if (cachedChannel != null)
        {
            cachedChannel.channel.UpdateMetaData(datas, (Dictionary<string, string> map, SendBirdException e) =>
            {
                if (e != null)
                {
                    RiDebug.LogError("[Chat] Update meta data failed! errMsg=" + e.Message);
                    return;
                }

                m_cachedChannels[channelId].UpdateMetaDatas(map);

                if (successCallback != null)
                {
                    successCallback(map);
                }

                SendMetaDataChanged(channelId);
            });
        }
        else
        {
            RiDebug.LogWarning("[Chat] Update metadata failed. Channel not found. id=" + channelId);
        }
    }

    /// <summary>
    /// Compares each fetched value with the cached one before merging. A changed display name or
    /// kicked-out list queues one event each, and an ownerId change queues none. Events go out
    /// after the merge and the callback, so listeners read the new values. For example, a cached
    /// displayName that is empty and a fetched value of Team queue ChatChannel_ChannelNameChanged,
    /// with the channel url as data.
    /// </summary>
    public static void FetchMetaData(string channelId, List<string> keys, MetaDataCallback successCallback)
        {
            CachedChannel cachedChannel = FindCachedChannel(channelId);
            if (cachedChannel != null)
            {
                cachedChannel.channel.GetMetaData(keys, (Dictionary<string, string> map, SendBirdException e) =>
                {
                    if (e != null)
                    {
                        RiDebug.LogError("[Chat] Fetch meta data failed! errMsg=" + e.Message);
                        return;
                    }

                    string oldMetaData = string.Empty;
                    List<EGameEvents> categoryList = new List<EGameEvents>();

                    foreach (var pair in map)
                    {
                        oldMetaData = m_cachedChannels[channelId].GetMetaData(pair.Key);
                        if (!oldMetaData.Equals(pair.Value))
                        {
                            if (pair.Key.Equals(META_KEY_DISPLAY_NAME))
                            {
                                categoryList.Add(EGameEvents.ChatChannel_ChannelNameChanged);
                            }
                            else if (pair.Key.Equals(META_KEY_KICKED_OUT_USERS))
                            {
                                categoryList.Add(EGameEvents.ChatChannel_KickedOutUsersChanged);
                            }
                        }
                    }

                    m_cachedChannels[channelId].UpdateMetaDatas(map);

                    if (successCallback != null)
                    {
                        successCallback(map);
                    }

                    for (int i = 0; i < categoryList.Count; i++)
                    {
                        Services.Get<EventManager>().SendEvent((int)categoryList[i], channelId);
                    }
                });
            }
        }

        /// <summary>
        /// if a exception occurs, you can show a toast to hint user.
        /// </summary>
        public static void GroupChannelInviteUsers(string channelId, List<string> userIds, System.Action successCallback)
        {
            // An unknown or non-group id is ignored without a log, and the callback never runs.
            BaseChannel curBaseChannel = FindChannel(channelId);
            if (curBaseChannel != null && curBaseChannel.IsGroupChannel())
            {
                GroupChannel curGroupChannel = curBaseChannel as GroupChannel;
                curGroupChannel.InviteWithUserIds(userIds, (SendBirdException e) =>
                {
                    if (e != null)
                    {
                        RiDebug.LogError("[Chat] Invite users failed! errMsg=" + e.Message);
                        return;
                    }

                    if (successCallback != null)
                    {
                        successCallback();
                    }
                });
            }
        }

        /// <summary>
        /// Compares the cached ownerId metadata with the local player's id as a string. A missing
        /// ownerId gives an empty string, which does not equal a non-empty id, so the result is
        /// false.
        /// </summary>
        public static bool IsGroupChannelOwner(string channelId)
        {
            CachedChannel cachedChannel = FindCachedChannel(channelId);
            if (cachedChannel != null && cachedChannel.channel != null && cachedChannel.channel.IsGroupChannel())
            {
                return cachedChannel.GetOwnerId().CompareTo(Services.Get<PlayerManager>().GetLocalPlayer().UserId.ToString()) == 0;
            }
            return false;
        }

        /// <summary>
        /// meta datas are only received with the typing status updated event,
        /// so end typing to notify other users.
        /// </summary>
        public static void SendMetaDataChanged(string channelId)
        {
            CachedChannel cachedChannel = FindCachedChannel(channelId);
            // Open channels and unknown ids get no signal.
            if (cachedChannel != null && cachedChannel.channel != null && cachedChannel.channel.IsGroupChannel())
            {
                (cachedChannel.channel as GroupChannel).EndTyping();
            }
        }

        #endregion

    /// <summary>
    /// Stores the new open channel in m_systemChannel before calling back, so
    /// SendMessageToSystemChannel already works inside the callback. A failure is logged and the
    /// callback is skipped.
    /// </summary>
    static void CreateSystemChannel(System.Action<OpenChannel> successCallback)
    {
        OpenChannel.CreateChannel("Live_Sys", null, string.Empty, "System", null, (OpenChannel openChannel, SendBirdException e) => {
            if (e != null)
            {
                RiDebug.LogError("[Chat] Create Channel Failed! errMsg=" + e.Message);
                return;
            }
            m_systemChannel = openChannel; ;
            if (successCallback != null)
            {
                successCallback(openChannel);
            }

            RiDebug.Log("@@@@@@ CreateSystemChannel succeed.");
        });
    }

    /// <summary>
    /// Does nothing until CreateSystemChannel has succeeded. Unlike HandleSendMessage, the sent
    /// message goes to the callback and is not raised as a game event.
    /// </summary>
    static void SendMessageToSystemChannel(GameEventTypes.ChatMessage chatMessage,System.Action<UserMessage> successCallback)
    {
        if (m_systemChannel != null)
        {
            m_systemChannel.SendUserMessage(chatMessage.message, (UserMessage userMessage, SendBirdException e) => {
                if (e != null)
                {
                    RiDebug.LogWarning("[Chat] SendBird failed to send the message");
                    return;
                }
                if (successCallback != null)
                {
                    successCallback(userMessage);
                }

                RiDebug.Log("@@@@@@ SendMessageToSystemChannel succeed.");
            });
        }
    }
}
