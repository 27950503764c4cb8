// Stand-in for the SendBird chat SDK (SendBird.OpenChannel): an open channel of the in-memory chat
// service; users enter it to take part.
using System.Collections.Generic;

namespace SendBird
{
    /// <summary>
    /// CreateChannel keeps only the name and ignores coverUrl, data, customType and operators,
    /// which the SendBird SDK sets on the new channel; Enter only adds the connected user to the
    /// participants.
    /// </summary>
    public class OpenChannel : BaseChannel
    {
        internal readonly List<User> m_participants = new List<User>();

        public delegate void OpenChannelCreateHandler(OpenChannel channel, SendBirdException e);
        public delegate void OpenChannelEnterHandler(SendBirdException e);

        OpenChannel(string name)
            : base(SendBirdService.NewChannelUrl("open"), name)
        {
        }

        internal override bool HasMember(User user)
        {
            return m_participants.Contains(user);
        }

        public static void CreateChannel(string name, string coverUrl, string data, string customType, List<User> operators, OpenChannelCreateHandler handler)
        {
            SendBirdException error = SendBirdService.CheckConnected();
            OpenChannel channel = null;
            if (error == null)
            {
                channel = new OpenChannel(name);
                SendBirdService.AddChannel(channel);
            }
            SendBirdService.Post(() => handler(channel, error));
        }

        public static OpenChannelListQuery CreateOpenChannelListQuery()
        {
            return new OpenChannelListQuery();
        }

        public void Enter(OpenChannelEnterHandler handler)
        {
            SendBirdException error = SendBirdService.CheckConnected();
            if (error == null && !m_participants.Contains(SendBirdService.CurrentUser))
            {
                m_participants.Add(SendBirdService.CurrentUser);
            }
            SendBirdService.Post(() => handler(error));
        }

        public UserListQuery CreateParticipantListQuery()
        {
            return new UserListQuery(m_participants);
        }
    }
}
