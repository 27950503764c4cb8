
/*
 * Serializable holders for a list of friend entries, each an id and name.
 */
namespace ELNONEX.SDK
{
    [System.Serializable]
    public class FacebookFriendWrapData
    {
        public FacebookFriendData[] data;
    }

    [System.Serializable]
    public class FacebookFriendData
    {
        public string id;
        public string name;
    }
}
