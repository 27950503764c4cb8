/*
 * Wraps a chat channel id and recognizes match channels by their "user_match" prefix. The static
 * helper builds such a name from a room key, for example "ab12" gives "user_match_prod_ab12".
 */
namespace Ri.Social
{
    public class ChatChannel
    {
        private string m_id;

        /// <summary>
        /// A channel whose id begins with this prefix is treated as a match channel.
        /// </summary>
        private const string USER_MATCH_PREFIX = "user_match";

        public ChatChannel(string id)
        {
            m_id = id;
        }

        public string GetId()
        {
            return m_id;
        }

        /// <summary>
        /// Throws if the id was null.
        /// </summary>
        public bool isCreateMatchChannel()
        {
            return m_id.StartsWith(USER_MATCH_PREFIX);
        }

        public static string getNameForCreateMatchForRoomKey(string roomKey)
        {
            // The middle part is the fixed literal "prod".
            return string.Format("{0}_{1}_{2}", USER_MATCH_PREFIX, "prod", roomKey);
        }
    }
}
