// Stand-in for the SendBird chat SDK (SendBird.BaseChannel): a channel of the in-memory chat service,
// with its message history and meta data. A message sent is kept in the history and the sender gets
// it back through its callback; channel handlers hear only other users' messages, and this process
// has one user connected.
using System.Collections.Generic;

namespace SendBird
{
    public abstract class BaseChannel
    {
        internal readonly List<BaseMessage> m_messages = new List<BaseMessage>();
        readonly Dictionary<string, string> m_metaData = new Dictionary<string, string>();

        public delegate void SendUserMessageHandler(UserMessage message, SendBirdException e);
        public delegate void MetaDataHandler(Dictionary<string, string> map, SendBirdException e);

        internal BaseChannel(string url, string name)
        {
            Url = url;
            Name = name;
        }

        public string Url { get; private set; }
        public string Name { get; private set; }

        public bool IsGroupChannel()
        {
            return this is GroupChannel;
        }

        public bool IsOpenChannel()
        {
            return this is OpenChannel;
        }

        internal abstract bool HasMember(User user);

        /// <summary>
        /// The error for a call by a user who is not connected or not in this channel, or null.
        /// </summary>
        internal SendBirdException CheckMember()
        {
            SendBirdException error = SendBirdService.CheckConnected();
            if (error == null && !HasMember(SendBirdService.CurrentUser))
            {
                error = new SendBirdException(SendBirdService.ERR_NOT_A_MEMBER, "not a member of " + Url);
            }
            return error;
        }

        public void SendUserMessage(string message, SendUserMessageHandler handler)
        {
            SendBirdException error = CheckMember();
            if (error != null)
            {
                SendBirdService.Post(() => handler(null, error));
                return;
            }
            User sender = SendBirdService.CurrentUser;
            UserMessage sent = new UserMessage(SendBirdService.NextMessageId(), Url, SendBirdService.NextCreatedAt(), sender, message);
            m_messages.Add(sent);
            SendBirdService.Post(() => handler(sent, null));
        }

        public PreviousMessageListQuery CreatePreviousMessageListQuery()
        {
            return new PreviousMessageListQuery(this);
        }

        public MessageListQuery CreateMessageListQuery()
        {
            return new MessageListQuery(this);
        }

        /// <summary>
        /// Adds the keys the channel does not hold yet; answers with those added.
        /// </summary>
        public void CreateMetaData(Dictionary<string, string> metaData, MetaDataHandler handler)
        {
            Dictionary<string, string> created = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in metaData)
            {
                if (!m_metaData.ContainsKey(pair.Key))
                {
                    m_metaData[pair.Key] = pair.Value;
                    created[pair.Key] = pair.Value;
                }
            }
            SendBirdService.Post(() => handler(created, null));
        }

        public void UpdateMetaData(Dictionary<string, string> metaData, MetaDataHandler handler)
        {
            Dictionary<string, string> updated = new Dictionary<string, string>(metaData);
            foreach (KeyValuePair<string, string> pair in metaData)
            {
                m_metaData[pair.Key] = pair.Value;
            }
            SendBirdService.Post(() => handler(updated, null));
        }

        /// <summary>
        /// Answers with the asked keys the channel holds.
        /// </summary>
        public void GetMetaData(List<string> keys, MetaDataHandler handler)
        {
            Dictionary<string, string> found = new Dictionary<string, string>();
            foreach (string key in keys)
            {
                string value;
                if (m_metaData.TryGetValue(key, out value))
                {
                    found[key] = value;
                }
            }
            SendBirdService.Post(() => handler(found, null));
        }
    }
}
