// Stand-in for the SendBird chat service (SendBird SDK): the in-memory service the stand-in SDK talks
// to instead of SendBird's servers: its users, open and group channels, their histories and meta
// data, the user connected in this process, the channel handlers, and the callbacks waiting for the
// Unity dispatcher.
using System;
using System.Collections.Generic;

namespace SendBird
{
    internal static class SendBirdService
    {
        internal const int ERR_NOT_INITIALIZED = 800100;
        internal const int ERR_CONNECTION_REQUIRED = 800101;
        internal const int ERR_NOT_A_MEMBER = 900020;

        static readonly Dictionary<string, User> s_users = new Dictionary<string, User>();
        static readonly List<BaseChannel> s_channels = new List<BaseChannel>();
        static readonly Queue<Action> s_callbacks = new Queue<Action>();
        static long s_nextMessageId = 1;
        static long s_lastCreatedAt;
        static int s_nextChannelId = 1;

        internal static string AppId;
        internal static User CurrentUser;
        internal static readonly Dictionary<string, SendBirdClient.ChannelHandler> Handlers = new Dictionary<string, SendBirdClient.ChannelHandler>();

        internal static User GetOrAddUser(string userId)
        {
            User user;
            if (!s_users.TryGetValue(userId, out user))
            {
                user = new User(userId);
                s_users[userId] = user;
            }
            return user;
        }

        internal static string NewChannelUrl(string kind)
        {
            return "sendbird_" + kind + "_channel_" + s_nextChannelId++;
        }

        internal static void AddChannel(BaseChannel channel)
        {
            s_channels.Add(channel);
        }

        internal static List<T> Channels<T>() where T : BaseChannel
        {
            List<T> result = new List<T>();
            foreach (BaseChannel channel in s_channels)
            {
                T typed = channel as T;
                if (typed != null)
                {
                    result.Add(typed);
                }
            }
            return result;
        }

        internal static long NextMessageId()
        {
            return s_nextMessageId++;
        }

        /// <summary>
        /// Now in milliseconds since 1970, always after the previous message.
        /// </summary>
        internal static long NextCreatedAt()
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            s_lastCreatedAt = Math.Max(now, s_lastCreatedAt + 1);
            return s_lastCreatedAt;
        }

        /// <summary>
        /// The error for a call made while no user is connected, or null.
        /// </summary>
        internal static SendBirdException CheckConnected()
        {
            return CurrentUser == null ? new SendBirdException(ERR_CONNECTION_REQUIRED, "connection required") : null;
        }

        /// <summary>
        /// Queues a callback for the Unity dispatcher, which runs it on the main thread.
        /// </summary>
        internal static void Post(Action callback)
        {
            s_callbacks.Enqueue(callback);
        }

        internal static void RunCallbacks()
        {
            while (s_callbacks.Count > 0)
            {
                s_callbacks.Dequeue()();
            }
        }

        /// <summary>
        /// Hands an event to every channel handler of the connected user, when that user is in the
        /// channel.
        /// </summary>
        internal static void Notify(BaseChannel channel, Action<SendBirdClient.ChannelHandler> notify)
        {
            if (CurrentUser == null || !channel.HasMember(CurrentUser))
            {
                return;
            }
            foreach (SendBirdClient.ChannelHandler handler in new List<SendBirdClient.ChannelHandler>(Handlers.Values))
            {
                Post(() => notify(handler));
            }
        }
    }
}
