// Stand-in for the SendBird chat SDK (SendBird.PreviousMessageListQuery): pages backwards through a
// channel's history, from the newest message at the first Load.
using System.Collections.Generic;

namespace SendBird
{
    public class PreviousMessageListQuery
    {
        readonly BaseChannel m_channel;
        int m_loaded;

        public delegate void MessageListQueryResultHandler(List<BaseMessage> messages, SendBirdException e);

        internal PreviousMessageListQuery(BaseChannel channel)
        {
            m_channel = channel;
        }

        /// <summary>
        /// The next limit older messages, oldest first, or newest first when reverse is set.
        /// </summary>
        public void Load(int limit, bool reverse, MessageListQueryResultHandler handler)
        {
            SendBirdException error = m_channel.CheckMember();
            List<BaseMessage> page = null;
            if (error == null)
            {
                List<BaseMessage> history = m_channel.m_messages;
                int end = System.Math.Max(0, history.Count - m_loaded);
                int start = System.Math.Max(0, end - limit);
                page = history.GetRange(start, end - start);
                m_loaded += end - start;
                if (reverse)
                {
                    page.Reverse();
                }
            }
            SendBirdService.Post(() => handler(page, error));
        }
    }
}
