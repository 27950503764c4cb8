// Stand-in for the SendBird chat SDK (SendBird.UserListQuery): the users of a channel (an open
// channel's participants), in one page.
using System.Collections.Generic;

namespace SendBird
{
    public class UserListQuery
    {
        readonly List<User> m_users;
        bool m_done;

        public delegate void UserListQueryResultHandler(List<User> users, SendBirdException e);

        internal UserListQuery(List<User> users)
        {
            m_users = users;
        }

        public void Next(UserListQueryResultHandler handler)
        {
            SendBirdException error = SendBirdService.CheckConnected();
            List<User> page = null;
            if (error == null)
            {
                page = m_done ? new List<User>() : new List<User>(m_users);
                m_done = true;
            }
            SendBirdService.Post(() => handler(page, error));
        }
    }
}
