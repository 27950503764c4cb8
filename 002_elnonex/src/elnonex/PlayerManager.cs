/*
 * Keeps the local player's controller and caches other players' profiles and ranked data, fetching
 * them in batches. Callers queue user ids with UpdateProfile or UpdateRanked, or register
 * callbacks with GetProfile and GetPlayerRankedData. On each MainGame_FixedUpdate event, OnUpdate
 * sends at most one ranked request and one profile request, and a flag blocks further batches of
 * each kind until the matching network event arrives. Incoming profiles and ranked entries are
 * stored by user id, and the callbacks waiting on that id run once and are dropped. The local
 * player is created by InitXpLevelData, InitXpLevelRewardData or OnGotProfile, whichever runs
 * first.
 */
using System;
using System.Collections.Generic;
using ri;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.HTTPRequests;
using ProfileDataRoot = ELNONEX.HTTPRequests.GetProfile.ProfileDataRoot;
using RankedPlayerItem = ELNONEX.HTTPRequests.GetRankedDataRequest.RankedPlayerItem;
using RankedPlayers = ELNONEX.HTTPRequests.GetRankedDataRequest.RankedPlayers;

namespace ELNONEX
{
    public class PlayerManager
    {
        #region Constructor 

        public PlayerManager()
        {
            m_profiles = new Dictionary<long, ProfileDataRoot>();
            m_listener = new GameEventListener();

            // Three handlers register with priority int.MaxValue and the rest with the default.
            // OnUpdate drives all outgoing batch requests.
            m_listener.ListenForEvent(EGameEvents.Network_GotProfile, OnGotProfile,   int.MaxValue);
            m_listener.ListenForEvent(EGameEvents.Network_ClaimedDailyBonus, OnClaimedDailyBonus,   int.MaxValue);
            m_listener.ListenForEvent(EGameEvents.Network_GotOthersProfile, OnGotOthersProfile, int.MaxValue);
            // Clears the wait flag so the next OnUpdate may send another profile batch.
            m_listener.ListenForEvent(EGameEvents.Network_GotOthersProfilesDone, OnGotOthersProfilesDone); 
            m_listener.ListenForEvent(EGameEvents.MainGame_FixedUpdate, OnUpdate);            
            m_listener.ListenForEvent(EGameEvents.Network_GetPlayerRankedData, OnGetPlayerRankedDataDone);
        }
        #endregion

        /// <summary>
        /// Creates the local player if needed, so this can run before the profile arrives.
        /// </summary>
        public void InitXpLevelData(List<XpLevelDataBase> data)
        {
            if (m_localPlayer == null)
            {
                m_localPlayer = new LocalPlayerCtrl();
            }
            m_localPlayer.UpdateXpLevelData(data);
        }

        public void InitXpLevelRewardData(XpLevelRewardData[] data)
        {
            if (m_localPlayer == null)
            {
                m_localPlayer = new LocalPlayerCtrl();
            }
            m_localPlayer.UpdateLevelRewardData(data);
        }

        /// <summary>
        /// Unlike the two Init calls above, this one needs m_localPlayer to exist already.
        /// </summary>
        public void InitAchievementListData(AchievementListRequest.AchievementListDataRoot data)
        {
            m_localPlayer.UpdateAhievementListData(data);
        }

        #region Local Player
        public LocalPlayerCtrl GetLocalPlayer(bool ignoreNullError = false)
        {
            // This only logs a warning, and callers still get null; passing true silences the
            // warning.
            if (!ignoreNullError && m_localPlayer == null)
            {
                RiDebug.LogWarning("Local player is null, please Init PlayerManager first!");
            }

            return m_localPlayer;
        }

        public long GetLocalPlayerUserID()
        {
            if (m_localPlayer != null)
            {
                return m_localPlayer.UserId;
            }

            // 0 stands for no local player.
            return 0;
        }

        public string GetLocalPlayerName()
        {
            if (m_localPlayer != null)
            {
                return m_localPlayer.Name;
            }

            return String.Empty;
        }

        public int GetLocalPlayerLevel()
        {
            // Returns 0 when the player, its profile or the profile data is missing.
            if (m_localPlayer == null || m_localPlayer.GetProfile() == null || m_localPlayer.GetProfile().data == null)
            {
                return 0;
            }
            return m_localPlayer.GetProfile().data.level;
        }

        #endregion
        #region Event Handling
        private EventResult OnGotProfile(object evtData)
        {
            var profile = (ProfileDataRoot)evtData;
            if (m_localPlayer == null)
            {
                m_localPlayer = new LocalPlayerCtrl();
            }
            // Every own-profile event reloads the same controller instance.
            m_localPlayer.Load(profile);
            return null;
        }

        /// <summary>
        /// Response from claiming daily bonus
        /// </summary>
        private EventResult OnClaimedDailyBonus(object evtData)
        {
            // The payload must be ClaimDailyBonus.BonusData; a null payload is cast and then
            // ignored.
            ClaimDailyBonus.BonusData bonusData = (ClaimDailyBonus.BonusData)evtData;
            if (m_localPlayer != null && bonusData != null)
            {
                if (bonusData.rewarded_hard_currency > 0)
                {
                    m_localPlayer.AddGold(bonusData.rewarded_hard_currency, "bonus", "dailyWage");
                }
                // Back-dates the last claim so that adding duration times 60 gives next_reward
                // again. Example: next_reward 10000 with duration 60 stores 6400.
                m_localPlayer.GetProfile().data.last_reward_claimed = (bonusData.next_reward - Services.Get<MainGameDataManager>().DailyBonusData.duration * 60);
            } 
            return null;
        }


        private EventResult OnGotOthersProfile(object eventData)
        {
            if (eventData == null)
            {
                return null;
            }
            ProfileDataRoot profile = (ProfileDataRoot)eventData;
            
            // Stores or overwrites the profile before callbacks run, so a callback asking for the
            // same id is answered from the cache.
            m_profiles[profile.userId] = profile;
            if (m_userProfileRequestCallbacks.ContainsKey(profile.userId))
            {
                List<Action<ProfileDataRoot>> callbacks = m_userProfileRequestCallbacks[profile.userId];
                // The list is removed before the callbacks run, so each of them is called only
                // once.
                m_userProfileRequestCallbacks.Remove(profile.userId);
                for (int i = 0; i < callbacks.Count; ++i)
                {
                    callbacks[i](profile);
                }
            }
            return null;
        }

        private EventResult OnGotOthersProfilesDone(object evtData)
        {
            m_isWaitingForUserProfiles = false;
            return null;
        }

        private EventResult OnGetPlayerRankedDataDone(object evtData)
        {
            m_isWaitingForUserRankedData = false;
            // Any payload other than RankedPlayers is ignored, apart from clearing the wait flag.
            RankedPlayers rankedPlayerData = evtData as RankedPlayers;
            if (rankedPlayerData != null)
            {
                UpdatePlayerTierData(rankedPlayerData);
            }
            return null;
        }

        /// <summary>
        /// Ranked data is flushed first. Profile ids are then sent as one batch unless an earlier
        /// batch is still waiting for Network_GotOthersProfilesDone.
        /// </summary>
        private EventResult OnUpdate(object evtData)
        {
            UpdatePlayerRankedData();
            if (m_isWaitingForUserProfiles
                || m_userIdsToLoad.Count == 0)
            {
                return null;
            }

            m_isWaitingForUserProfiles = true;
            // The request gets a copy of the set, so clearing the set right after leaves the sent
            // list intact.
            GetUserProfile.Send(new List<long>(m_userIdsToLoad));
            m_userIdsToLoad.Clear();
            return null;
        }
        #endregion //Event Handling

        /// <summary>
        /// Cache lookup only; it never queues a request.
        /// </summary>
        public ProfileDataRoot GetProfile(long userId)
        {
            if (m_profiles.ContainsKey(userId))
            {
                return m_profiles[userId];
            }
            return null;
        }

        /// <summary>
        /// The display name from a loaded profile; empty when the profile is not loaded.
        /// </summary>
        public string GetUserName(long userId)
        {
            ProfileDataRoot profile = GetProfile(userId);
            return profile != null ? profile.appDisplayName : String.Empty;
        }

        /// <summary>
        /// Answers at once from the cache; otherwise it queues the callback under the id and
        /// schedules the id for the next OnUpdate batch. A null callback or a negative id does
        /// nothing beyond the error log, and id 0 is accepted.
        /// </summary>
        public void GetProfile(long userId, Action<ProfileDataRoot> callback)
        {
            if (callback == null)
            {
                return;
            }
            if (userId < 0)
            {
                RiDebug.LogError("[GetProfile] The id is negative.");
                return;
            }
            ProfileDataRoot profile = GetProfile(userId);
            if (profile != null)
            {
                callback(profile);
                return;
            }

            if (!m_userProfileRequestCallbacks.ContainsKey(userId))
            {
                m_userProfileRequestCallbacks[userId] = new List<Action<ProfileDataRoot>>();
            }
            // Repeated requests for an uncached id add one callback each, but the id is sent only
            // once because the queue is a HashSet.
            m_userProfileRequestCallbacks[userId].Add(callback);

            UpdateProfile(userId);
        }

        public void UpdateProfile(long userId)
        {
            if (userId < 0)
            {
                RiDebug.LogError("[GetProfile] The id is negative.");
                return;
            }
            m_userIdsToLoad.Add(userId);
        }

        public void UpdateProfile(List<long> userIds)
        {
            m_userIdsToLoad.UnionWith(userIds);
        }

        public void GetOrUpdateProfile(long userId)
        {
            if (HasLoadedUserProfile(userId))
            {
                // Cached profiles are announced through Network_LoadedUserProfile. Uncached ones
                // are only queued, and this method fires no event for them.
                Services.Get<EventManager>().SendEvent(EGameEvents.Network_LoadedUserProfile, GetProfile(userId));
            }
            else
            {
                UpdateProfile(userId);
            }
        }

        public bool HasLoadedUserProfile(long userId)
        {
            return m_profiles.ContainsKey(userId);
        }










        /// <summary>
        /// For a cached id, this calls back at once, or logs an error without calling back when the
        /// entry is null or has userid 0. For an uncached id, it queues the id and keeps the
        /// callback until SetPlayerRankData or DoAllGetRankedDataCallback runs it.
        /// </summary>
        public void GetPlayerRankedData(long userId, Action<RankedPlayerItem> callback)
        {
            RankedPlayerItem rankedData = null;
            if (m_userTierDataDic != null
                && m_userTierDataDic.ContainsKey(userId))
            {
                rankedData = m_userTierDataDic[userId];
                if (rankedData == null
                    || rankedData.userid == 0)
                {
                    RiDebug.LogError(" Ranked data error !!!");
                }
                else if (callback != null)
                {
                    callback(rankedData);
                }
            }
            else
            {
                UpdateRanked(userId);
                if (callback != null)
                {
                    if (!m_userTierRequestCallbacks.ContainsKey(userId))
                    {
                        List<Action<RankedPlayerItem>> callbackList = new List<Action<RankedPlayerItem>>();
                        callbackList.Add(callback);
                        m_userTierRequestCallbacks[userId] = callbackList;
                    }
                    else
                    {
                        m_userTierRequestCallbacks[userId].Add(callback);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached entry or null and never calls back. A null entry or one with userid 0
        /// is returned as is but also queued for reload; uncached ids are not queued.
        /// </summary>
        public RankedPlayerItem GetPlayerRankedData(long userId)
        {
            RankedPlayerItem rankedData = null;
            if (m_userTierDataDic != null
                 && m_userTierDataDic.ContainsKey(userId))
            {
                rankedData = m_userTierDataDic[userId];
                if (rankedData == null
                    || rankedData.userid == 0)
                {
                    UpdateRanked(userId);
                }
            }
            return rankedData;
        }

        public void SetPlayerRankData(long userId, RankedPlayerItem data)
        {
            if (m_userTierDataDic == null)
            {
                return;
            }
            // An existing entry is updated in place for tier, rank and won only, so objects handed
            // to earlier callbacks see the change. Otherwise the incoming object itself is stored.
            if (m_userTierDataDic.ContainsKey(userId)
                && m_userTierDataDic[userId] != null)
            {
                m_userTierDataDic[userId].tier = data.tier;
                m_userTierDataDic[userId].rank = data.rank;
                m_userTierDataDic[userId].won = data.won;
            }
            else
            {
                m_userTierDataDic.Add(userId, data);
            }

            // Pending callbacks get the stored entry, then their list is removed so each runs
            // once.
            if (m_userTierRequestCallbacks.ContainsKey(userId) 
                && m_userTierDataDic.ContainsKey(userId))
            {
                //回调
                RankedPlayerItem callbackData = m_userTierDataDic[userId];
                List<Action<RankedPlayerItem>> callbackList = m_userTierRequestCallbacks[userId];
                if (callbackList != null)
                {
                    for (int index = 0; index < callbackList.Count; index++)
                    {
                        callbackList[index](callbackData);
                    }
                }
                m_userTierRequestCallbacks.Remove(userId);
            }
        }

        public bool UpdatePlayerRankData(long userId, int tier, int rank, int won)
        {
            if (m_userTierDataDic == null
                || !m_userTierDataDic.ContainsKey(userId))
            {
                return false;
            }

            // The tier is stored as text, for example tier 3 becomes "tier_3". The method returns
            // false and caches nothing when the id has no entry.
            m_userTierDataDic[userId].tier = "tier_" + tier;
            m_userTierDataDic[userId].rank = rank;
            m_userTierDataDic[userId].won = won;

            return true;
        }

        private void UpdatePlayerTierData(RankedPlayers data)
        {
            if (data == null
                || data.players == null)
            {
                return;
            }
            // Each player entry is keyed by its own userid field.
            for (int i = 0; i < data.players.Length; i++)
            {
                SetPlayerRankData(data.players[i].userid, data.players[i]);
            }
        }

        public void UpdateRanked(long userId)
        {
            if (m_userRankedToLoad != null)
                m_userRankedToLoad.Add(userId);
        }
        public void UpdateRanked(List<long> userIds)
        {
            if (m_userRankedToLoad != null)
                m_userRankedToLoad.UnionWith(userIds);
        }

        /// <summary>
        /// Only one ranked batch is in flight at a time; the flag clears when
        /// Network_GetPlayerRankedData arrives.
        /// </summary>
        private void UpdatePlayerRankedData()
        {
            if (m_isWaitingForUserRankedData
                || m_userRankedToLoad == null
                || m_userRankedToLoad.Count == 0)
            {
                return;
            }
            m_isWaitingForUserRankedData = true;
            int tournamentId = Services.Get<TournamentService>().GetCurrentId();
            // Falls back to the last event id when no tournament is current.
            if (tournamentId == 0)
            {
                tournamentId = Services.Get<TournamentService>().GetLastEventId();
                if (tournamentId == 0)
                {
                    //新账号没有参加过比赛的临时解决方案
                    DoAllGetRankedDataCallback();
                }
            }
            // The request is sent with whichever id was found, 0 included, and the queue is
            // emptied.
            GetRankedDataRequest.Send(tournamentId, new List<long>(m_userRankedToLoad));
            m_userRankedToLoad.Clear();
        }

        /// <summary>
        /// Answers every waiting ranked callback with a placeholder (the waiting user id, rank -1,
        /// tier "tier_7" and won 0), then drops all callbacks. One object is reused, with its
        /// userid changed for each id.
        /// </summary>
        private void DoAllGetRankedDataCallback()
        {
            if (m_userTierRequestCallbacks != null)
            {
                RankedPlayerItem rankedPlayerData = new RankedPlayerItem();
                foreach (var item in m_userTierRequestCallbacks)
                {
                    if (item.Value != null)
                    {
                        rankedPlayerData.userid = item.Key;
                        rankedPlayerData.rank = -1;
                        rankedPlayerData.tier = "tier_7";
                        rankedPlayerData.won = 0;
                        for (int i = 0, count = item.Value.Count; i < count; i++)
                        {
                            item.Value[i](rankedPlayerData);
                        }
                    }
                }
                m_userTierRequestCallbacks.Clear();
            }
        }

        #region Protected Members

        private LocalPlayerCtrl m_localPlayer;

        private GameEventListener m_listener;
        
        private Dictionary<long, ProfileDataRoot> m_profiles;
        /// <summary>
        /// Ids waiting for the next profile batch; OnUpdate drains this set.
        /// </summary>
        private HashSet<long> m_userIdsToLoad = new HashSet<long>();
        /// <summary>
        /// True between sending a profile batch and receiving Network_GotOthersProfilesDone.
        /// </summary>
        private bool m_isWaitingForUserProfiles;
        /// <summary>
        /// Callbacks per user id waiting for a profile; each list runs once when that profile
        /// arrives.
        /// </summary>
        private Dictionary<long, List<Action<ProfileDataRoot>>> m_userProfileRequestCallbacks = new Dictionary<long, List<Action<ProfileDataRoot>>>();
               
        private bool m_isWaitingForUserRankedData;
        /// <summary>
        /// Ranked counterparts of the profile fields: pending callbacks, ids to request, and the
        /// cache of results by user id.
        /// </summary>
        private Dictionary<long, List<Action<RankedPlayerItem>>> m_userTierRequestCallbacks = new Dictionary<long, List<Action<RankedPlayerItem>>>();
        private HashSet<long> m_userRankedToLoad = new HashSet<long>();
        private Dictionary<long, RankedPlayerItem> m_userTierDataDic = new Dictionary<long, RankedPlayerItem>();

        #endregion Protected Members
    }
}
