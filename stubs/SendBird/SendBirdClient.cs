// Stand-in for the SendBird chat SDK (SendBird.SendBirdClient): connects this process's user to the
// in-memory chat service (SendBirdService) and keeps the channel handlers. Answers come back through
// the Unity dispatcher coroutine, on the main thread, as with the real SDK.
using System.Collections;

namespace SendBird
{
    public static class SendBirdClient
    {
        public delegate void ConnectHandler(User user, SendBirdException e);
        public delegate void DisconnectHandler();
        public delegate void UserInfoUpdateHandler(SendBirdException e);

        /// <summary>
        /// What the connected user hears about the channels they are in: messages from others,
        /// members joining and leaving, typing.
        /// </summary>
        public class ChannelHandler
        {
            public delegate void MessageReceivedDelegate(BaseChannel channel, BaseMessage message);
            public delegate void UserJoinedDelegate(GroupChannel channel, User user);
            public delegate void UserLeftDelegate(GroupChannel channel, User user);
            public delegate void TypingStatusUpdatedDelegate(GroupChannel channel);

            public MessageReceivedDelegate OnMessageReceived;
            public UserJoinedDelegate OnUserJoined;
            public UserLeftDelegate OnUserLeft;
            public TypingStatusUpdatedDelegate OnTypingStatusUpdated;
        }

        public static void Init(string appId)
        {
            SendBirdService.AppId = appId;
        }

        public static void SetupUnityDispatcher(UnityEngine.GameObject gameObject)
        {
        }

        /// <summary>
        /// The coroutine that runs the queued answers and events each frame.
        /// </summary>
        public static IEnumerator StartUnityDispatcher
        {
            get { return Dispatch(); }
        }

        static IEnumerator Dispatch()
        {
            while (true)
            {
                SendBirdService.RunCallbacks();
                yield return null;
            }
        }

        public static void Connect(string userId, ConnectHandler handler)
        {
            if (SendBirdService.AppId == null)
            {
                SendBirdService.Post(() => handler(null, new SendBirdException(SendBirdService.ERR_NOT_INITIALIZED, "Init was not called")));
                return;
            }
            User user = SendBirdService.GetOrAddUser(userId);
            SendBirdService.CurrentUser = user;
            SendBirdService.Post(() => handler(user, null));
        }

        public static void Disconnect(DisconnectHandler handler)
        {
            SendBirdService.CurrentUser = null;
            if (handler != null)
            {
                SendBirdService.Post(() => handler());
            }
        }

        public static void UpdateCurrentUserInfo(string nickname, string profileUrl, UserInfoUpdateHandler handler)
        {
            SendBirdException error = SendBirdService.CheckConnected();
            if (error == null)
            {
                SendBirdService.CurrentUser.Nickname = nickname;
                SendBirdService.CurrentUser.ProfileUrl = profileUrl;
            }
            if (handler != null)
            {
                SendBirdService.Post(() => handler(error));
            }
        }

        public static void AddChannelHandler(string identifier, ChannelHandler handler)
        {
            SendBirdService.Handlers[identifier] = handler;
        }
    }
}
