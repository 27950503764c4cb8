using System;

namespace Ri.Social
{
    /// <summary>
    /// A chat transport: connect as a user, join channels, and send to a channel or a single user.
    /// Incoming messages are raised as Social_ChatMessage events.
    /// </summary>
    public interface IChatService
    {
        ChatServiceState getState();

        void Connect(long userId);

        void SendMessage(string channelId, string message, Action<bool> callback = null);

        void SendNickMessage(string userID, string message, Action<bool> callback = null);

        void JoinChannel(string channelId, Action<bool, ChatChannel> callback = null, int chatHistoryCountRequested = 15);

        void LeaveChannel(string channelId);
    }
}
