// Stand-in for the SendBird chat SDK (SendBird.GroupChannel): a group channel of the in-memory chat
// service, between the members invited to it. A distinct channel is found again for the same
// members instead of made twice.
using System.Collections.Generic;

namespace SendBird
{
    public class GroupChannel : BaseChannel
    {
        readonly List<User> m_members = new List<User>();
        readonly bool m_isDistinct;

        public delegate void GroupChannelCreateHandler(GroupChannel channel, SendBirdException e);
        public delegate void GroupChannelLeaveHandler(SendBirdException e);
        public delegate void GroupChannelInviteHandler(SendBirdException e);

        GroupChannel(bool isDistinct)
            : base(SendBirdService.NewChannelUrl("group"), string.Empty)
        {
            m_isDistinct = isDistinct;
        }

        public List<User> Members
        {
            get { return m_members; }
        }

        public int MemberCount
        {
            get { return m_members.Count; }
        }

        internal override bool HasMember(User user)
        {
            return m_members.Contains(user);
        }

        bool HasExactly(HashSet<User> users)
        {
            return users.SetEquals(m_members);
        }

        /// <summary>
        /// A channel of the connected user and the given users.
        /// </summary>
        public static void CreateChannelWithUserIds(List<string> userIds, bool isDistinct, GroupChannelCreateHandler handler)
        {
            SendBirdException error = SendBirdService.CheckConnected();
            if (error != null)
            {
                SendBirdService.Post(() => handler(null, error));
                return;
            }
            HashSet<User> users = new HashSet<User>();
            users.Add(SendBirdService.CurrentUser);
            foreach (string userId in userIds)
            {
                users.Add(SendBirdService.GetOrAddUser(userId));
            }
            GroupChannel channel = null;
            if (isDistinct)
            {
                foreach (GroupChannel existing in SendBirdService.Channels<GroupChannel>())
                {
                    if (existing.m_isDistinct && existing.HasExactly(users))
                    {
                        channel = existing;
                        break;
                    }
                }
            }
            if (channel == null)
            {
                channel = new GroupChannel(isDistinct);
                channel.m_members.AddRange(users);
                SendBirdService.AddChannel(channel);
            }
            GroupChannel created = channel;
            SendBirdService.Post(() => handler(created, null));
        }

        public static GroupChannelListQuery CreateMyGroupChannelListQuery()
        {
            return new GroupChannelListQuery();
        }

        public void Leave(GroupChannelLeaveHandler handler)
        {
            SendBirdException error = CheckMember();
            if (error == null)
            {
                User leaving = SendBirdService.CurrentUser;
                // No OnUserLeft reaches the channel handlers here, though SendBird tells them when
                // a member leaves.
                m_members.Remove(leaving);
            }
            SendBirdService.Post(() => handler(error));
        }

        public void InviteWithUserIds(List<string> userIds, GroupChannelInviteHandler handler)
        {
            SendBirdException error = CheckMember();
            if (error == null)
            {
                foreach (string userId in userIds)
                {
                    User invited = SendBirdService.GetOrAddUser(userId);
                    if (m_members.Contains(invited))
                    {
                        continue;
                    }
                    m_members.Add(invited);
                    SendBirdService.Notify(this, h =>
                    {
                        if (h.OnUserJoined != null)
                        {
                            h.OnUserJoined(this, invited);
                        }
                    });
                }
            }
            SendBirdService.Post(() => handler(error));
        }

        /// <summary>
        /// Typing is shown only to other users; this process has one user connected.
        /// </summary>
        public void EndTyping()
        {
        }
    }
}
