// Stand-in for the SendBird chat SDK (SendBird.GroupChannelListQuery): pages through the group
// channels the connected user is a member of; without IncludeEmpty, channels with no message are
// left out.
using System.Collections.Generic;

namespace SendBird
{
    public class GroupChannelListQuery
    {
        const int PAGE_SIZE = 20;
        int m_offset;

        public delegate void GroupChannelListQueryResultHandler(List<GroupChannel> channels, SendBirdException e);

        internal GroupChannelListQuery()
        {
        }

        public bool IncludeEmpty { get; set; }

        public void Next(GroupChannelListQueryResultHandler handler)
        {
            SendBirdException error = SendBirdService.CheckConnected();
            List<GroupChannel> page = null;
            if (error == null)
            {
                List<GroupChannel> mine = new List<GroupChannel>();
                foreach (GroupChannel channel in SendBirdService.Channels<GroupChannel>())
                {
                    if (channel.HasMember(SendBirdService.CurrentUser) && (IncludeEmpty || channel.m_messages.Count > 0))
                    {
                        mine.Add(channel);
                    }
                }
                int count = System.Math.Max(0, System.Math.Min(PAGE_SIZE, mine.Count - m_offset));
                page = mine.GetRange(System.Math.Min(m_offset, mine.Count), count);
                m_offset += count;
            }
            SendBirdService.Post(() => handler(page, error));
        }
    }
}
