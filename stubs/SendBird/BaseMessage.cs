// Stand-in for the SendBird chat SDK (SendBird.BaseMessage): a message kept in a channel's history.
namespace SendBird
{
    public class BaseMessage
    {
        internal BaseMessage(long messageId, string channelUrl, long createdAt)
        {
            MessageId = messageId;
            ChannelUrl = channelUrl;
            CreatedAt = createdAt;
        }

        public long MessageId { get; private set; }
        public string ChannelUrl { get; private set; }
        /// <summary>Milliseconds since 1970 (UTC).</summary>
        public long CreatedAt { get; private set; }
    }
}
