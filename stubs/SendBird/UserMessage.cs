// Stand-in for the SendBird chat SDK (SendBird.UserMessage): a text message a user sent.
namespace SendBird
{
    public class UserMessage : BaseMessage
    {
        internal UserMessage(long messageId, string channelUrl, long createdAt, User sender, string message)
            : base(messageId, channelUrl, createdAt)
        {
            Sender = sender;
            Message = message;
        }

        public User Sender { get; private set; }
        public string Message { get; private set; }
    }
}
