// Stand-in for the SendBird chat SDK (SendBird.User): a chat user of the in-memory chat service.
namespace SendBird
{
    public class User
    {
        internal User(string userId)
        {
            UserId = userId;
            Nickname = string.Empty;
            ProfileUrl = string.Empty;
        }

        public string UserId { get; private set; }
        public string Nickname { get; internal set; }
        public string ProfileUrl { get; internal set; }
    }
}
