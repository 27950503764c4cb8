// Stand-in for the SendBird chat SDK (SendBird.MessageListQuery): the messages of a channel sent at
// or after a time.
using System.Collections.Generic;

namespace SendBird
{
    public class MessageListQuery
    {
        readonly BaseChannel m_channel;

        public delegate void MessageListQueryResultHandler(List<BaseMessage> messages, SendBirdException e);

        internal MessageListQuery(BaseChannel channel)
        {
            m_channel = channel;
        }

        /// <summary>
        /// Up to limit messages created at or after messageTimestamp (milliseconds since 1970),
        /// oldest first, or newest first when reverse is set.
        /// </summary>
        public void Next(long messageTimestamp, int limit, bool reverse, MessageListQueryResultHandler handler)
        {
            SendBirdException error = m_channel.CheckMember();
            List<BaseMessage> page = null;
            if (error == null)
            {
                page = new List<BaseMessage>();
                foreach (BaseMessage message in m_channel.m_messages)
                {
                    if (message.CreatedAt >= messageTimestamp && page.Count < limit)
                    {
                        page.Add(message);
                    }
                }
                if (reverse)
                {
                    page.Reverse();
                }
            }
            SendBirdService.Post(() => handler(page, error));
        }
    }
}
