/*
 * Keeps a comma-separated "kickedOutUsers" list in SendBird channel metadata and acts on it.
 * Kicking adds ids to the front of the list, and inviting removes invited ids from it. Each
 * metadata update raises ChatChannel_KickedOutUsersChanged with the channel id. The manager's own
 * handler for that event makes the local player leave any channel that lists them, then raises
 * ChatChannel_LeftChannel. FindGroupChannel searches the cached channels for a group whose members
 * match a given id list.
 */
using System.Collections.Generic;
using SendBird;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX
{
    public class ChatChannelManager
    {
        private GameEventListener m_eventListener;

        public ChatChannelManager()
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.ChatChannel_KickedOutUsersChanged, HandleKickedOutUsersChanged);
        }

        /// <summary>
        /// A finalizer runs only when the garbage collector collects the manager, so the listener
        /// stays subscribed until then.
        /// </summary>
        ~ChatChannelManager()
        {
            if(m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        /// <summary>
        /// Nothing happens when the channel is not cached, and the callback is not called either.
        /// New ids go in front of the stored ones. For example, kicking ["a","b"] when "c" is
        /// stored writes "a,b,c".
        /// </summary>
        public void KickOutMembers(string channelId, List<string> userIds, SendbirdChat.MetaDataCallback callback)
        {
            SendbirdChat.CachedChannel channel = SendbirdChat.FindCachedChannel(channelId);
            if (channel != null)
            {
                string kickOutUsers = string.Join(",", userIds.ToArray());

                string kickedOutUsersInMetaData = string.Empty;
                if (channel.metaDatas.ContainsKey("kickedOutUsers"))
                    kickedOutUsersInMetaData = channel.metaDatas["kickedOutUsers"];

                // An empty stored value adds no trailing comma, so kicking ["a"] into an empty
                // list writes just "a".
                if (kickedOutUsersInMetaData.Length > 0)
                    kickOutUsers = kickOutUsers + "," + kickedOutUsersInMetaData;

                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("kickedOutUsers", kickOutUsers);

                // The changed event fires before the caller's callback, and both wait until the
                // metadata update reports back.
                SendbirdChat.UpdateMetaData(channelId, data, delegate (Dictionary<string, string> map)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_KickedOutUsersChanged, channelId);
                    if (callback != null)
                    {
                        callback(map);
                    }
                });
            }
        }

        /// <summary>
        /// successCallback runs right after the cleanup is started. The cleanup's own metadata
        /// update finishes later and asynchronously.
        /// </summary>
        public void InviteMembers(string channelId, List<string> userIds, System.Action successCallback)
        {
            SendbirdChat.GroupChannelInviteUsers(channelId, userIds, delegate ()
            {
                InviteMembersSuccessCallback(channelId, userIds);
                if (successCallback != null)
                {
                    successCallback();
                }
            });
        }

        /// <summary>
        /// Clears invited ids from the kicked list. Each invited id removes one occurrence. For
        /// example, stored "a,b,c" and invited ["b","x"] writes "a,c". If no invited id was listed,
        /// no update or event is sent. Nothing happens when the channel is not cached or has no
        /// list.
        /// </summary>
        private void InviteMembersSuccessCallback(string channelId, List<string> userIds)
        {
            SendbirdChat.CachedChannel channel = SendbirdChat.FindCachedChannel(channelId);
            if ( channel != null && channel.metaDatas.ContainsKey("kickedOutUsers") )
            {
                string kickedOutUsersInMetaData = channel.metaDatas["kickedOutUsers"];
                List<string> kickedUserIds = new List<string>(kickedOutUsersInMetaData.Split(','));

                bool changed = false;
                for (int i = 0; i < userIds.Count; i++) 
                {
                    if (kickedUserIds.Contains(userIds[i]))
                    {
                        kickedUserIds.Remove(userIds[i]);
                        changed = true;
                    }
                }

                if(changed)
                {
                    string newKickedOutUsersInMetaData = string.Join(",", kickedUserIds.ToArray());
                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("kickedOutUsers", newKickedOutUsersInMetaData);

                    SendbirdChat.UpdateMetaData(channelId, data, delegate (Dictionary<string, string> map)
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_KickedOutUsersChanged, channelId);
                    });
                }
            }
        }

        /// <summary>
        /// Finds the group channel.
        /// </summary>
        /// <returns>The group channel.</returns>
        /// <param name="userIds">User identifiers.</param>
        public string FindGroupChannel(List<string> userIds)
        {
            // A null id list returns an empty string, just as no match does.
            if(userIds == null)
            {
                return string.Empty;
            }

            Dictionary<string, SendbirdChat.CachedChannel> chhanels = SendbirdChat.GetCachedChannels();

            foreach (KeyValuePair<string, SendbirdChat.CachedChannel> keyVal in chhanels)
            {
                var IMChannel = keyVal.Value.channel;
                if (IMChannel is GroupChannel)
                {
					var _groupChannel = (GroupChannel)IMChannel;
					// A channel matches when its member count equals the list length and every
					// given id is among its members. The first match in cache enumeration order
					// returns its URL. For example, ids ["a","b"] match a two-member channel of b
					// and a.
					if(_groupChannel.MemberCount == userIds.Count)
					{
                        bool found = true;
                        for (int i = 0; i < userIds.Count; i++)
                        {
                            bool find = false;
                            for( int j = 0; j < _groupChannel.Members.Count; j++ )
                            {
                                if (userIds[i].Equals(_groupChannel.Members[j].UserId))
                                {
                                    find = true;
                                    break;
                                }
                            }
                            if(!find)
                            {
                                found = false;
                                break;
                            }
                        }

                        if (found)
                        {
                            return _groupChannel.Url;
                        }
					}
                }
            }
            return string.Empty;
        }

        private EventResult HandleKickedOutUsersChanged(object eventData)
        {
            // eventData must be the channel id string this class sends. The local user id is
            // compared in its ToString form. The handler always returns null.
            string channelId = (string)eventData;
            var channel = SendbirdChat.FindCachedChannel(channelId);
            if(channel != null)
            {
                string userId = Services.Get<PlayerManager>().GetLocalPlayer().UserId.ToString();
                if(channel.IsKickedOutUser(userId))
                {
                    SendbirdChat.LeaveGroupChannel(channel.channel.Url, delegate ()
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.ChatChannel_LeftChannel, channel.channel.Url);
                    });
                }
            }
            return null;
        }
    }
}
