/*
 * Caches other users' status, access time, challenge permission and matchmaking region, fed by
 * Network_UserStatusChanged events. It also tracks which non-friend users the client follows.
 * Friends are covered through FriendsService, so SubscribeToUser skips them unless forced.
 * Subscribe and unsubscribe calls only edit local lists; pending adds and removes go out in one
 * batch on the next Network_Update. Getters return Offline, 0, false or an empty string for users
 * not in the cache.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;

namespace ELNONEX.Service
{
    public class OnlineStatusChecker
    {
        public enum UserStatus
        {
            Offline = 0,
            Online,
            InMatch,
            /// <summary>
            /// Searching for a match; the friends list sorts it after players in a match.
            /// </summary>
            Matching
        }

        /// <summary>
        /// An entry is created on the first status event for a user, and no shown code removes it.
        /// </summary>
        public class UserStatusInfo
        {
            public UserStatus status;
            public long accessTime;
            public bool canBeChallenged;
            public string matchmakingRegion;
        }

        private EventListener m_listener;

        // List of all friend's and followed user's ids
        private List<long> m_followedUserIds = new List<long>();

        // Lists of users to add/remove from subscriptions, sent in batch
        private List<long> m_removedUsers = new List<long>();
        private List<long> m_addedUsers = new List<long>();

        // Map from user id to status
        private Dictionary<long, UserStatusInfo> m_userStatusMap = new Dictionary<long, UserStatusInfo>();

        public OnlineStatusChecker()
        {
            m_listener = new EventListener();

            m_listener.ListenForEvent((int)EGameEvents.Network_UserStatusChanged, OnStatusChanged,
                int.MaxValue); // Make sure this is called after anything that listens for this event
            m_listener.ListenForEvent((int)EGameEvents.Network_Update, OnUpdate);
            m_listener.ListenForEvent((int)EGameEvents.Network_Unfriended, OnUnfriended);
            m_listener.ListenForEvent((int)EGameEvents.Network_OtherAcceptedFriend, OnOtherAcceptedFriend);
            m_listener.ListenForEvent((int)EGameEvents.Network_AcceptedFriendInvite, OnSelfAcceptedFriend);
        }

        public UserStatus GetUserStatus(long id)
        {
            UserStatusInfo info;

            if (m_userStatusMap.TryGetValue(id, out info))
            {
                return info.status;
            }

            return UserStatus.Offline;
        }

        public long GetAccessTime(long id)
        {
            UserStatusInfo info;

            if (m_userStatusMap.TryGetValue(id, out info))
            {
                return info.accessTime;
            }

            return 0;
        }

        /// <summary>
        /// A friend can always be challenged, whatever the cached status. Anyone else defaults to
        /// false until a status event arrives.
        /// </summary>
        public bool GetUserAllowChallenge(long id)
        {
            if (Services.Get<FriendsService>().IsFriend(id))
            {
                return true;
            }

            UserStatusInfo info;

            if (m_userStatusMap.TryGetValue(id, out info))
            {
                return info.canBeChallenged;
            }

            return false;
        }

        public string GetMatchMakingRegion(long id)
        {
            UserStatusInfo info;
            if(m_userStatusMap.TryGetValue(id, out info))
            {
                return info.matchmakingRegion;
            }    
            return string.Empty;            
        }

        /// <summary>
        /// Returns true only when id becomes newly followed. For a friend (unless force) or an id
        /// already followed, it re-sends the cached status instead, so the caller still sees a
        /// Network_UserStatusChanged; nothing is sent if no status is cached. Removing id from
        /// m_removedUsers cancels an unsubscribe still waiting in the same batch.
        /// </summary>
        public bool SubscribeToUser(long id, bool force = false)
        {

            if (!force && (Services.Get<FriendsService>().IsFriend(id)))
            {
                // Don't follow friends, users are already added in a group
                SendCurrentUserStatus(id);
                return false;
            }

            if (!IsFollowedUserId(id))
            {
                m_followedUserIds.Add(id);
                m_removedUsers.Remove(id);
                m_addedUsers.Add(id);
                return true;
            }

            SendCurrentUserStatus(id);
            return false;
        }

        /// <summary>
        /// Ids that are not followed are ignored. An id still waiting in m_addedUsers is dropped
        /// from it, and the removal is queued for the next batch in either case.
        /// </summary>
        public void UnsubscribeFromUser(long id)
        {
            if (IsFollowedUserId(id))
            {
                if (m_addedUsers.Contains(id))
                {
                    m_addedUsers.Remove(id);
                }

                m_followedUserIds.Remove(id);
                m_removedUsers.Add(id);
            }
        }

        /// <summary>
        /// Re-sends every followed id as a subscription with no removals. It then asks for the
        /// status of friends plus followed users in one request, skipped when there are no ids. The
        /// pending batch lists are left as they are.
        /// </summary>
        public void ResubscribeToAll()
        {
            ChangeUserSubscriptions.Send(m_followedUserIds, null);

            List<long> friendIds = Services.Get<FriendsService>().GetFriendIds();
            if (friendIds == null)
            {
                if(m_followedUserIds.Count > 0)
                {
                    GetOnlineStatus.Send(m_followedUserIds);
                }
            }
            else
            {
                var allIds = new List<long>(friendIds);
                allIds.AddRange(m_followedUserIds);
                if (allIds.Count > 0)
                {
                    GetOnlineStatus.Send(allIds);
                }
            }
        }

        public bool IsFollowedUserId(long userId)
        {
            return m_followedUserIds.Contains(userId);
        }

        /// <summary>
        /// The emitted event also reaches OnStatusChanged, which listens for it, so the cached
        /// accessTime is reset to the current server time.
        /// </summary>
        private void SendCurrentUserStatus(long userId)
        {
            UserStatusInfo info;
            if (m_userStatusMap.TryGetValue(userId, out info))
            {
                GameEventTypes.UserStatusChanged changed = new GameEventTypes.UserStatusChanged();
                changed.userId = userId;
                changed.canBeChallenged = info.canBeChallenged;
                changed.matchmakingRegion = info.matchmakingRegion;
                changed.status = info.status;

                Services.Get<EventManager>().SendEvent(EGameEvents.Network_UserStatusChanged, changed);
            }
        }

        /// <summary>
        /// Creates the entry the first time a user appears, and overwrites all fields on every
        /// event.
        /// </summary>
        private EventResult OnStatusChanged(object evtData)
        {
            GameEventTypes.UserStatusChanged ev = (GameEventTypes.UserStatusChanged)evtData;
            UserStatusInfo info;
            if (!m_userStatusMap.TryGetValue(ev.userId, out info))
            {
                info = new UserStatusInfo();
                m_userStatusMap[ev.userId] = info;
            }
            info.canBeChallenged = ev.canBeChallenged;
            info.status = ev.status;
            info.matchmakingRegion = ev.matchmakingRegion;
            // The event carries no time: a status report counts as activity now, as the profile screen takes it.
            info.accessTime = Services.Get<ELNONEX.Networking.Realtime.RTAService>().GetServerEpocTime();

            return null;
        }

        /// <summary>
        /// Each network tick, newly added users get an immediate status query. Then one
        /// subscription change carries both lists, and both are cleared so the next tick starts
        /// empty. Nothing is sent when both lists are empty.
        /// </summary>
        private EventResult OnUpdate(object evtData)
        {
            bool didAdd = m_addedUsers.Count > 0;
            bool didRemove = m_removedUsers.Count > 0;

            if (didAdd || didRemove)
            {
                if (didAdd)
                {
                    GetOnlineStatus.Send(m_addedUsers);
                }

                ChangeUserSubscriptions.Send(m_addedUsers, m_removedUsers);

                m_addedUsers.Clear();
                m_removedUsers.Clear();
            }

            return null;
        }

        /// <summary>
        /// An unfriended user is no longer covered by the friends group. Forcing the subscription
        /// bypasses the IsFriend check, and the user's status is queried at once.
        /// </summary>
        private EventResult OnUnfriended(object evtData)
        {
            GameEventTypes.FriendInviteData friendInviteData = (GameEventTypes.FriendInviteData)evtData;
            SubscribeToUser(friendInviteData.userId, true);
            GetOnlineStatus.Send(friendInviteData.userId);

            return null;
        }

        /// <summary>
        /// Becoming friends only drops the id from the followed list; no unsubscribe is queued in
        /// m_removedUsers.
        /// </summary>
        private EventResult OnOtherAcceptedFriend(object evtData)
        {
            GameEventTypes.FriendInviteData friendInviteData = (GameEventTypes.FriendInviteData)evtData;
            m_followedUserIds.Remove(friendInviteData.userId);

            return null;
        }

        /// <summary>
        /// Same as OnOtherAcceptedFriend, except the event data is the bare user id.
        /// </summary>
        private EventResult OnSelfAcceptedFriend(object evtData)
        {
            long userId = (long)evtData;
            m_followedUserIds.Remove(userId);

            return null;
        }
    }
}
