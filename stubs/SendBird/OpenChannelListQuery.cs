// Stand-in for the SendBird chat SDK (SendBird.OpenChannelListQuery): pages through the open channels
// of the in-memory chat service, oldest first.
using System.Collections.Generic;

namespace SendBird
{
    /// <summary>
    /// Pages hold a fixed 20 channels, whereas the SendBird SDK's query lets its limit be set.
    /// </summary>
    public class OpenChannelListQuery
    {
        const int PAGE_SIZE = 20;
        int m_offset;

        public delegate void OpenChannelListQueryResultHandler(List<OpenChannel> channels, SendBirdException e);

        internal OpenChannelListQuery()
        {
        }

        public void Next(OpenChannelListQueryResultHandler handler)
        {
            SendBirdException error = SendBirdService.CheckConnected();
            List<OpenChannel> page = null;
            if (error == null)
            {
                List<OpenChannel> all = SendBirdService.Channels<OpenChannel>();
                int count = System.Math.Max(0, System.Math.Min(PAGE_SIZE, all.Count - m_offset));
                page = all.GetRange(System.Math.Min(m_offset, all.Count), count);
                m_offset += count;
            }
            SendBirdService.Post(() => handler(page, error));
        }
    }
}
