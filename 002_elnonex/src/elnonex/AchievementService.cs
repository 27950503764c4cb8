/*
 * Keeps the local player's achievement rewards: SetData stores the reward definitions, and the
 * claim checks test each reward's first nonzero requirement against player stats, garage contents
 * or per-match counters. The constructor subscribes to game and network events for the service's
 * lifetime. Claiming sends an unlock request and shows a loading panel. OnUnlockedAchievement then
 * grants gold or coins with a popup, or waits for the gift list for gacha rewards. Other handlers
 * update tournament rank, tier, won-car count and win streak on the local player and resend its
 * stats. GetProgress, GetReward and GetClaimedRewardCount read the stored data directly, so
 * SetData must run before them.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.RB.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// A single instance is expected to exist, because the constructor wires event handlers that
    /// change shared player stats and the shared UI.
    /// </summary>
    public class AchievementService
    {
        /// <summary>
        /// Loops that walk achievements in order (claimable list, first uncompleted, completion
        /// check) follow this array, and GetProgress uses its length as the highest career level it
        /// searches. SetData replaces these defaults with the names from the loaded data, keeping
        /// the order of data.datas.
        /// </summary>
        private string[] m_rewardAchievemtNames =
            {"ach_1","ach_2","ach_3","ach_4","ach_5","ach_6","ach_7","ach_8","ach_9","ach_10"};


        /// <summary>
        /// A bag of per-stat counters, one public int per stat, filled by the GetScAchievement
        /// response in OnUpdatePlayerScAchievementsInfo. Values are read by reflection with the
        /// field name as the key, so renaming a field silently turns lookups such as "GOAL" or
        /// "ASSIST" into 0 with an error log.
        /// </summary>
        [Serializable]
        public class AchievementData
        {
            /// <summary>
            /// Every counter starts at zero, so a stat missing from the response reads as 0 rather
            /// than failing.
            /// </summary>
            public int DESTRUCTION = 0;
            public int FIRST_TOUCH = 0;
            public int CENTER = 0;
            public int CLEAR = 0;
            public int SHOT_ON_GOAL = 0;
            public int SAVE = 0;
            public int ASSIST = 0;
            public int AERIAL_HIT = 0;
            public int FLIP_HIT = 0;
            public int SIDE_HIT = 0;
            public int BICYCLE_HIT = 0;
            public int BASH_IN = 0;
            public int EPIC_SAVE = 0;
            public int JUGGLE = 0;
            public int GOAL = 0;
            public int BACKWARDS_GOAL = 0;
            public int AERIAL_GOAL = 0;
            public int BICYCLE_GOAL = 0;
            public int LONG_GOAL = 0;
            public int OVERTIME_GOAL = 0;
            public int HAT_TRICK = 0;
            public int DEFENDER = 0;
            public int FEEDER = 0;
            public int DESTRUCTOR = 0;
            public int PARTICIPANT = 0;
            public int VICTOR = 0;
            public int MVP = 0;
            public int MATCH_FINISHED = 0;
            public int QUICK_MATCH_PLAYED = 0;
            public int QUICK_MATCH_WON = 0;
            public int MATCH_WON = 0;
            public int QUICK_MATCH_COINS_WON = 0;

            /// <summary>
            /// Pairs stat names with localization ids. GetL10nId returns its ids from its own
            /// switch, not from this table, so changing an id here does not change what GetL10nId
            /// returns.
            /// </summary>
            private static Dictionary<string,int> s_l10nMap = new Dictionary<string, int>()
            {
                {"DESTRUCTION",340},
                {"FIRST_TOUCH",341},
                {"CENTER",342},
                {"CLEAR",343},
                {"SHOT_ON_GOAL",344},
                {"SAVE",345},
                {"ASSIST",346},
                {"AERIAL_HIT",347},
                {"FLIP_HIT",348},
                {"SIDE_HIT",349},
                {"BICYCLE_HIT",350},
                {"BASH_IN",351},
                {"EPIC_SAVE",352},
                {"JUGGLE",353},
                {"GOAL",354},
                {"BACKWARDS_GOAL",355},
                {"AERIAL_GOAL",356},
                {"BICYCLE_GOAL",357},
                {"LONG_GOAL",358},
                {"OVERTIME_GOAL",359},
                {"HAT_TRICK",360},
                {"DEFENDER",361},
                {"FEEDER",362},
                {"DESTRUCTOR ",363},
                {"PARTICIPANT",364},
                {"VICTOR",365},
                {"MVP",366},
                {"MATCH_FINISHED", 545},
                {"QUICK_MATCH_PLAYED", 546},
                {"QUICK_MATCH_WON", 549},
                {"MATCH_WON", 550},
                {"QUICK_MATCH_COINS_WON", 551},
            };

            /// <summary>
            /// Looks up a public instance field whose name matches key exactly, including case, and
            /// unboxes its int value. For an unknown key GetField yields null, so the GetValue call
            /// throws; the catch logs the key and the method falls through to 0. Example: "GOAL"
            /// returns the goal counter, while "goal" returns 0 with an error log.
            /// </summary>
            public int GetAchievementValue(string key)
            {
                // Swallowing every exception here keeps a bad key from breaking the claim checks
                // that call this during UI updates.
                try
                {
                    var fieldInfo = typeof(AchievementData).GetField(key);
                    return (int)fieldInfo.GetValue(this);
                } catch
                {
                    RiDebug.LogErrorFormat("Unknown achievement '{0}'",key);
                }
                return 0;
            }

            /// <summary>
            /// Maps a stat name to its localization id by exact, case-sensitive string match. Names
            /// not listed log a warning and return 0, so callers get 0 instead of an exception for
            /// unknown stats.
            /// </summary>
            public static int GetL10nId(string type)
            {
                switch (type)
                {
                    case "DESTRUCTION":
                        return 340;
                    case "FIRST_TOUCH":
                        return 341;
                    case "CENTER":
                        return 342;
                    case "CLEAR":
                        return 343;
                    case "SHOT_ON_GOAL":
                        return 344;
                    case "SAVE":
                        return 345;
                    case "ASSIST":
                        return 346;
                    case "AERIAL_HIT":
                        return 347;
                    case "FLIP_HIT":
                        return 348;
                    case "SIDE_HIT":
                        return 349;
                    case "BICYCLE_HIT":
                        return 350;
                    case "BASH_IN":
                        return 351;
                    case "EPIC_SAVE":
                        return 352;
                    case "JUGGLE":
                        return 353;
                    case "GOAL":
                        return 354;
                    case "BACKWARDS_GOAL":
                        return 355;
                    case "AERIAL_GOAL":
                        return 356;
                    case "BICYCLE_GOAL":
                        return 357;
                    case "LONG_GOAL":
                        return 358;
                    case "OVERTIME_GOAL":
                        return 359;
                    case "HAT_TRICK":
                        return 360;
                    case "DEFENDER":
                        return 361;
                    case "FEEDER":
                        return 362;
                    case "DESTRUCTOR":
                        return 363;
                    case "PARTICIPANT":
                        return 364;
                    case "VICTOR":
                        return 365;
                    case "MVP":
                        return 366;
                    case "MATCH_FINISHED":
                        return 545;
                    case "QUICK_MATCH_PLAYED":
                        return 546;
                    case "QUICK_MATCH_WON":
                        return 549;
                    case "MATCH_WON":
                        return 550;
                    case "QUICK_MATCH_COINS_WON":
                        return 551;
                    // Reached for null, empty or misspelled names. After logging it leaves the
                    // switch so the shared return 0 below applies.
                    default:
                        RiDebug.LogWarning("[Achement] unknown type id. id=" + type);
                        break;
                }
                return 0;
            }

            /// <summary>
            /// Converts the enum to its member name, so each member name must spell a case label
            /// exactly; any other name falls to the default branch and returns 0.
            /// </summary>
            public static int GetL10nId(AchievementSettings.AchievementType type)
            {
                return GetL10nId(type.ToString());
            }
        }
        /// <summary>
        /// Starts as an all-zero instance, so goal and assist progress reads 0 until the first
        /// GetScAchievement response replaces it.
        /// </summary>
        private AchievementData m_playerScAchievement = new AchievementData();
        public static int MAX_STARS_NUMBER = 3;
        /// <summary>
        /// Computed by GetRewardState: Claimed once the reward is taken, Claimable when the
        /// requirement is met, and Normal otherwise, including unknown names and no data.
        /// </summary>
        public enum RewardStates
        {
            Claimable,
            Normal,
            Claimed
        }

        /// <summary>
        /// GetReward reports Gacha, Gold or Coin from a reward's contents, in that priority.
        /// </summary>
        public enum RewardType
        {
            Coin,
            Gold,
            Part,
            Gacha
        }

        /// <summary>
        /// Holds the permanent subscriptions made in the constructor plus temporary ones for
        /// gift-list and unlock responses. The temporary ones are added only when not already
        /// active and are removed by their handlers.
        /// </summary>
        private ELNONEX.Event.GameEventListener m_eventListener;

        /// <summary>
        /// Null until SetData; most queries check this and answer false, Normal, null or empty
        /// while it is null.
        /// </summary>
        private AchievementRewardDataRoot m_data;

        /// <summary>
        /// Subscribes eight handlers at construction. These stay active until the finalizer
        /// destroys the listener.
        /// </summary>
        public AchievementService() {
            m_eventListener = new ELNONEX.Event.GameEventListener();
            m_eventListener.ListenForEvent((uint)EGameEvents.Network_GotClaimGift, OnClaimedGift);
            m_eventListener.ListenForEvent((uint)EGameEvents.Network_GotAchievementListData, OnGotAchievementListData);
            m_eventListener.ListenForEvent((uint)EGameEvents.Engine_Restart, OnEngineRestart);
            m_eventListener.ListenForEvent((uint)EGameEvents.Lobby_OnInit, OnLobbyInit);
            m_eventListener.ListenForEvent((uint)EGameEvents.Network_GotProfile, OnGetProfile);
            m_eventListener.ListenForEvent((uint)EGameEvents.Tournament_GetEventFinishReward, OnTournamentGetEventFinishReward);
            m_eventListener.ListenForEvent((uint)EGameEvents.Tournament_OnPlayerGetNewTier, OnPlayerGetNewTier);
            m_eventListener.ListenForEvent((uint)EGameEvents.FriendListUpdate, OnFriendUpdate);
        }

        /// <summary>
        /// Returns the stored reference itself, or null before SetData.
        /// </summary>
        public AchievementRewardDataRoot GetAchievementRewardData() {
            return m_data;
        }

        /// <summary>
        /// After SetData this holds the names from the loaded data, in data order.
        /// </summary>
        public string[] GetrewardAchievemtNames() {
            return m_rewardAchievemtNames;
        }

        /// <summary>
        /// ClaimAchievementReward sets this before sending the unlock request, and
        /// OnUnlockedAchievement uses it to find which reward the response belongs to.
        /// PopupAchievementReward clears it. Only one pending claim is tracked, so a second claim
        /// before the response replaces the name.
        /// </summary>
        public string CurrentShowAchievementName { get; set; }

        /// <summary>
        /// Releases the event subscriptions when the garbage collector finalizes the service; the
        /// null assignment keeps a second pass from destroying the listener twice.
        /// </summary>
        ~AchievementService() {
            if (m_eventListener != null) {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        /// <summary>
        /// Returns null before SetData instead of an empty dictionary, so callers must check for
        /// null.
        /// </summary>
        public Dictionary<int, AchievementReward> GetCurrentVisibleAchievements() {
            return m_data != null ? m_data.currentAchievementData : null;
        }

        /// <summary>
        /// Stores the data and rebuilds the name list from data.datas in the same order. For
        /// example, three entries give a three-name array. Both data and data.datas must be
        /// non-null, since their members are read without checks.
        /// </summary>
        public void SetData(AchievementRewardDataRoot data) {
            m_data = data;
            m_rewardAchievemtNames = new string[m_data.datas.Length];
            for (int i = 0; i < m_data.datas.Length; i++) {
                m_rewardAchievemtNames[i] = m_data.datas[i].achievementname;
            }
        }

        /// <summary>
        /// Counts only entries with hide equal to 0. It returns false as soon as one visible entry
        /// has no reward taken. With no data it returns false; with an empty or fully hidden list
        /// it returns true.
        /// </summary>
        public bool IsDisplayedAchievementsCompleted() {
            if (m_data == null) return false;

            for (int i = 0; i < m_data.datas.Length; i++) {
                // Entries with a nonzero hide flag are skipped, so hidden rewards never block this
                // result.
                if (m_data.datas[i].hide == 0) {
                    AchievementReward reward = m_data.datas[i];
                    if (reward != null && !reward.gotreward) {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Walks the name list rather than data.datas, so hidden entries count too. Names with no
        /// matching reward are skipped and do not block completion.
        /// </summary>
        public bool IsAllAchievementsCompleted() {
            if (m_data == null) return false;

            for (int i = 0; i < m_rewardAchievemtNames.Length; i++) {
                AchievementReward reward = m_data.GetAchievementReward(m_rewardAchievemtNames[i]);
                if (reward != null && !reward.gotreward) {
                    return false;
                }
            }
            return true;
        }

        //If we update achievement data, we check 1 or 2 or 3 for receiving gacha automatically.
        public void CheckReceivableReward() {
            // Reads the local player's profile and, for each nonzero free-gacha flag, asks for the
            // receivable reward. Each request only makes sure the gift-list response is being
            // listened for, so several set flags still lead to a single subscription.
            var localPlayerUserID = Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetProfile();

            // With no profile or profile data yet, nothing is checked; OnLobbyInit calls this
            // again on each lobby init.
            if (localPlayerUserID?.data == null) return;

            if (localPlayerUserID.data.free_gacha_1 != 0)
                AskForReceivableReward("1");
            if (localPlayerUserID.data.free_gacha_2 != 0)
                AskForReceivableReward("2");
            if (localPlayerUserID.data.free_gacha_3 != 0)
                AskForReceivableReward("3");
            if (localPlayerUserID.data.free_gacha_ach_1 != 0)
                AskForReceivableReward("ach_1");
            if (localPlayerUserID.data.free_gacha_ach_4 != 0)
                AskForReceivableReward("ach_4");
        }

        /// <summary>
        /// The level string only has to be non-empty; its value is not used further. The
        /// subscription is added once, guarded by isListeningForEvent, and OnGotGiftList removes it
        /// after the first gift-list response.
        /// </summary>
        private void AskForReceivableReward(string gachaLevel) {
            // listen to gift data
            if (m_eventListener != null && !string.IsNullOrEmpty(gachaLevel) && !m_eventListener.isListeningForEvent((uint)EGameEvents.Network_GotGiftList)) {
                m_eventListener.ListenForEvent((uint)EGameEvents.Network_GotGiftList, OnGotGiftList);
            }
        }

        /// <summary>
        /// Collects every name from the name list that is claimable now, in list order. Until the
        /// player has seen the achievement-complete UI, names that HideInBegin reports as hidden
        /// are left out; this includes names missing from the data, for which HideInBegin returns
        /// true.
        /// </summary>
        public List<string> CheckAllAchievementClaimable() {
            bool bIsSeenAchievementCmopleteUI = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementCmopleteUI;
            List<string> friendList = new List<string>();
            for (int i = 0; i < m_rewardAchievemtNames.Length; i++) {
                if (!bIsSeenAchievementCmopleteUI && HideInBegin(m_rewardAchievemtNames[i])) {
                    continue;
                }
                if (CheckAchievementClaimable(m_rewardAchievemtNames[i])) {
                    friendList.Add(m_rewardAchievemtNames[i]);
                }
            }
            return friendList;
        }

        /// <summary>
        /// Returns false both when there is no data and when the name is unknown, so false does not
        /// prove the reward exists.
        /// </summary>
        public bool IsAchievementClaimed(string name) {
            if (m_data == null) {
                return false;
            }

            AchievementReward achievementReward = m_data.GetAchievementReward(name);
            if (achievementReward == null) {
                return false;
            }

            return achievementReward.gotreward;
        }

        /// <summary>
        /// Only the first nonzero requirement field, in the order tested below, decides the result;
        /// later fields are ignored. Unknown names, missing data and rewards already taken return
        /// false. Example: win_streak 5 with MaxWonStreakTimes 4 gives !(4 &lt; 5) = false, and
        /// with 5 gives true.
        /// </summary>
        public bool CheckAchievementClaimable(string name) {
            if (m_data == null) {
                return false;
            }

            var achievementReward = m_data.GetAchievementReward(name);

            if (achievementReward == null) {
                return false;
            }

            if (achievementReward.gotreward) {
                return false;
            }
            // Starts true, and each branch can only lower it. Some branches leave it true when
            // their source data is missing, such as a null career list, garage or local player.
            bool bClaimable = true;
            // Builds the key from the required count: career_levels_won 3 gives "career_1_3". The
            // reward is claimable when that career entry has a non-empty unlockedTime. A missing
            // list or entry leaves the result true.
            if (achievementReward.requirements.career_levels_won != 0) {
                string nKey = string.Format("career_1_{0}", achievementReward.requirements.career_levels_won);
                var achievementListMng = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();
                if (achievementListMng != null) {
                    AchievementListRequest.AchievementData achievementData = achievementListMng.GetData(nKey);
                    if (achievementData != null) {
                        bool bUnlock = !String.IsNullOrEmpty(achievementData.unlockedTime);
                        bClaimable = bClaimable && bUnlock;
                    }
                }
            } else if (achievementReward.requirements.win_streak != 0) {
                // "Not less than" means the stat must reach or exceed the requirement; the same
                // form is used by every count-based branch below.
                if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                    bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxWonStreakTimes < achievementReward.requirements.win_streak);
                }
            } else if (achievementReward.requirements.won_car_count != 0) {
                if (Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                    bClaimable = bClaimable && !(Utils.Services.Get<PlayerManager>().GetLocalPlayer().WonCarCount < achievementReward.requirements.won_car_count);
                }
            } else if (achievementReward.requirements.friend_matches_started != 0) {
                if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                    bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().FriendMatchesStartedTimes < achievementReward.requirements.friend_matches_started);
                }
            } else if (achievementReward.requirements.car_count != 0) {
                // Counts owned cars whose data is present and released, then subtracts cars still
                // pending unlock. Example: 5 owned released cars with 1 pending gives 4, so
                // car_count 4 is claimable and 5 is not. A null garage leaves the result true.
                GarageData garageData = Utils.Services.Get<GarageService>().CurrentGarageData;
                if (garageData != null) {
                    int ownCarCount = 0;

                    SingleCarDataRoot[] carDatas = garageData.GetSortCarData();

                    for (int i = 0; i < carDatas.Length; i++) {
                        if (carDatas[i] == null || carDatas[i].data == null) continue;

                        if (!carDatas[i].data.IsReleased()) continue;

                        // Unowned cars and null or unreleased entries are skipped above, so they
                        // never count toward the total.
                        if (carDatas[i].owned) {
                            ownCarCount++;
                        }
                    }
                    // decreases pending unlock car count if there are any pending claims
                    ownCarCount -= ELNONEX.Utils.Services.Get<GarageService>().GetPendingUnlockCarCount();

                    bClaimable = bClaimable && !(ownCarCount < achievementReward.requirements.car_count);
                }
            } else if (achievementReward.requirements.car_level_up != 0) {
                if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                    bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxCarLevel < achievementReward.requirements.car_level_up);
                }
            } else if (achievementReward.requirements.car_count_level_10 != 0) {
                if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                    bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().Level10CarCount < achievementReward.requirements.car_count_level_10);
                }
            } else if (achievementReward.requirements.coins != 0) {
                // Compares the local player's MaxCollectCoins with the coin requirement.
                if (m_playerScAchievement != null) {
                    bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxCollectCoins < achievementReward.requirements.coins);
                } else {
                    bClaimable = false;
                }
            } else if (achievementReward.requirements.matches_won != 0) {
                if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                    bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.won < achievementReward.requirements.matches_won);
                }
            } else if (achievementReward.requirements.goals_scored != 0) {
                // Reads the GOAL counter from the per-match stats by reflection; before the first
                // stats response it is 0.
                if (m_playerScAchievement != null) {
                    bClaimable = bClaimable && !(GetPlayerScAchievementData("GOAL") < achievementReward.requirements.goals_scored);
                } else {
                    bClaimable = false;
                }
            } else if (achievementReward.requirements.assists != 0) {
                // Reads the ASSIST counter the same way as goals.
                if (m_playerScAchievement != null) {
                    bClaimable = bClaimable && !(GetPlayerScAchievementData("ASSIST") < achievementReward.requirements.assists);
                } else {
                    bClaimable = false;
                }
            } else if (achievementReward.requirements.rank != 0) {
                if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                    if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentRank != 0) {
                        bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentRank > achievementReward.requirements.rank);
                    } else {
                        bClaimable = false;
                    }
                }
            } else if (achievementReward.requirements.tier != 0) {
                if (Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                    if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentTier != 0) {
                        bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentTier > achievementReward.requirements.tier);
                    } else {
                        bClaimable = false;
                    }
                }
            } else if (achievementReward.requirements.career_level_played != 0) {
                // These last three branches read the local player without a null check, so they
                // need the local player to exist.
                bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().CareerModePlayedTimes < achievementReward.requirements.career_level_played);
            } else if (achievementReward.requirements.friends != 0) {
                bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxFriends < achievementReward.requirements.friends);
            } else if (achievementReward.requirements.friend_match != 0) {
                bClaimable = bClaimable && !(ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().FriendMatch < achievementReward.requirements.friend_match);
            } else {
                // A reward with no requirement field set can never be claimed through this check.
                bClaimable = false;
            }

            return bClaimable;
        }

        /// <summary>
        /// Starts a claim: it checks claimability, records the name, sends an unlock request if the
        /// achievement list shows it still locked, reports analytics and shows the loading panel.
        /// The reward itself is granted later in OnUnlockedAchievement.
        /// </summary>
        public void ClaimAchievementReward(string achievementName) {
            // Do nothing if not claimable.
            if (!CheckAchievementClaimable(achievementName)) {
                return;
            }

            // Must be set before the request goes out, because OnUnlockedAchievement looks up the
            // reward by this name. On the early-exit paths below it stays set until the next popup
            // or claim.
            CurrentShowAchievementName = achievementName;

            //According Achievement listData, call unlock related achievement if unlock is false.
            var achievementListMng = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();
            // If the achievement list or the name is missing, only a warning is logged and no
            // request or loading panel follows.
            if (achievementListMng != null && (!string.IsNullOrEmpty(achievementName))) {
                AchievementListRequest.AchievementData data = achievementListMng.GetData(achievementName);
                if (data != null) {
                    // Only achievements without an unlock time are sent. Already unlocked ones
                    // just log a warning and receive no popup from this path.
                    if (String.IsNullOrEmpty(data.unlockedTime)) {
                        if (m_eventListener != null) {
                            Debug.LogWarning("Pass check!!! Unlock : " + achievementName);
                            // Subscribes once even if claims are repeated; OnUnlockedAchievement
                            // unsubscribes when it finds the reward.
                            if (!m_eventListener.isListeningForEvent((uint)EGameEvents.Network_GotAchievementUnlock)) {
                                m_eventListener.ListenForEvent((uint)EGameEvents.Network_GotAchievementUnlock, OnUnlockedAchievement);
                            }
                            // Sends a one-element list, so each claim unlocks exactly one
                            // achievement per request.
                            AchievementUnlockRequest.Send(new List<string>() { achievementName });
                            Utils.Services.Get<ELNONEX.Service.CountlyService>().SendAchievement(data.name);

                            // Show the loading panel until the achievement unlock response arrives
                            Utils.Services.Get<EventManager>().SendEvent((uint)EGameEvents.TopUIView_ShowLoadingPanel, true);
                        }
                    } else {
                        Debug.LogWarning("You have unlocked this before!!! achievementName= " + achievementName);
                    }
                } else {
                    RiDebug.LogWarning("[Achievement] data==null. achievementName=" + achievementName);
                }
            } else {
                RiDebug.LogWarning("[Achievement] achievementData==null.");
            }
        }

        /// <summary>
        /// Returns the description's localization id, or 0 when there is no data, no such name or
        /// no localization block.
        /// </summary>
        public int GetAchievementDescribe(string name) {
            if (m_data != null) {
                var achievementReward = m_data.GetAchievementReward(name);
                if (achievementReward != null && achievementReward.localization != null) {
                    return achievementReward.localization.descriptions;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the first name in name-list order whose reward is not yet taken, skipping names
        /// not found in the data. It returns string.Empty when every reward is taken or there is no
        /// data.
        /// </summary>
        public string GetFristUnCompletedAchievementName() {
            if (m_data != null) {
                for (int i = 0; i < m_rewardAchievemtNames.Length; i++) {
                    AchievementReward reward = m_data.GetAchievementReward(m_rewardAchievemtNames[i]);
                    if (reward != null && !reward.gotreward) {
                        return m_rewardAchievemtNames[i];
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Shows the reward popup with an optional close callback, then clears the pending claim
        /// name at once rather than when the popup closes.
        /// </summary>
        public void PopupAchievementReward(GameInventoryServices.InventoryDataRoot inventoryData, System.Action<GameObject> onCloseCallback = null) {
            PopupManager.Instance.ShowAchievementRewardUI(inventoryData, onCloseCallback);
            CurrentShowAchievementName = string.Empty;
        }

        /// <summary>
        /// Drops the first six characters of the name and prefixes "chest_", so "abcdef7" gives
        /// "chest_7". The name must have at least six characters; String.Remove throws otherwise.
        /// </summary>
        public string GetGachaLevelbyName(string name) {
            string gachaLevel = string.Format("chest_{0}", name.Remove(0, 6));
            return gachaLevel;
        }

        /// <summary>
        /// A change in TimesLost since the last check means at least one loss happened, so the
        /// current win streak resets to 0 and the new loss count is stored. Example: LastLostTimes
        /// 4 and TimesLost 5 set both to 5 and zero the streak; equal values change nothing and
        /// send no stats.
        /// </summary>
        private void CheckWonStreak() {
            if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().LastLostTimes != ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TimesLost) {
                ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().LastLostTimes = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TimesLost;
                ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().WinStreakTimes = 0;
                ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().SendStats();
            }
        }

        /// <summary>
        /// Checks claimed before claimable, because CheckAchievementClaimable returns false for
        /// taken rewards and would otherwise report them as Normal.
        /// </summary>
        public RewardStates GetRewardState(string name) {
            if (m_data != null) {
                var achievement = m_data.GetAchievementReward(name);
                if (achievement != null) {
                    if (achievement.gotreward) {
                        return RewardStates.Claimed;
                    } else if (CheckAchievementClaimable(name)) {
                        return RewardStates.Claimable;
                    }

                    return RewardStates.Normal;
                }
            }

            return RewardStates.Normal;
        }

        /// <summary>
        /// Fills progress and progressMax for a progress bar, and sets showRankProgress only to
        /// true, so callers must initialise it. m_data must be non-null. For an unknown name the
        /// ref values are left unchanged; otherwise they start at 0 of 1 and the matching
        /// requirement branch overwrites them.
        /// </summary>
        public void GetProgress(string name, ref int progress, ref int progressMax, ref bool showRankProgress) {
            AchievementReward achievement = m_data.GetAchievementReward(name);
            if (achievement != null) {
                progress = 0;
                progressMax = 1;

                if (achievement.requirements.career_levels_won != 0) {
                    // Searches downward from the name-list length to 1, and the first unlocked
                    // career entry gives the highest level reached. Example: 10 names with
                    // career_1_1 to career_1_3 unlocked give progress 3. Levels above the name
                    // count are not searched.
                    for (int i = m_rewardAchievemtNames.Length; i > 0; i--) {
                        string nKey = string.Format("career_1_{0}", i);
                        var achievementListMng = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();
                        if (achievementListMng != null) {
                            AchievementListRequest.AchievementData data = achievementListMng.GetData(nKey);
                            if (data != null) {
                                if (!String.IsNullOrEmpty(data.unlockedTime)) {
                                    progress = i;
                                    break;
                                }
                            }
                        }
                    }
                    progressMax = achievement.requirements.career_levels_won;
                } else if (achievement.requirements.win_streak != 0) {
                    progress = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxWonStreakTimes;
                    progressMax = achievement.requirements.win_streak;
                } else if (achievement.requirements.won_car_count != 0) {
                    progress = Utils.Services.Get<PlayerManager>().GetLocalPlayer().WonCarCount;
                    progressMax = achievement.requirements.won_car_count;
                } else if (achievement.requirements.friend_matches_started != 0) {
                    progress = Utils.Services.Get<PlayerManager>().GetLocalPlayer().FriendMatchesStartedTimes;
                    progressMax = achievement.requirements.friend_matches_started;
                } else if (achievement.requirements.car_count != 0) {
                    GarageData garageData = Utils.Services.Get<GarageService>().CurrentGarageData;
                    if (garageData != null) {
                        int ownCarCount = 0;
                        SingleCarDataRoot[] carDatas = garageData.GetSortCarData();
                        for (int i = 0; i < carDatas.Length; i++) {
                            if (carDatas[i] == null || carDatas[i].data == null) {
                                continue;
                            }

                            if (!carDatas[i].data.IsReleased()) {
                                continue;
                            }

                            if (carDatas[i].owned) {
                                ownCarCount++;
                            }
                        }
                        // Pending unlocks are subtracted as in the claim check. Example: 6 owned
                        // released cars with 2 pending give progress 4; only the upper bound is
                        // clamped at the end.
                        progress = ownCarCount - Utils.Services.Get<GarageService>().GetPendingUnlockCarCount();
                        progressMax = achievement.requirements.car_count;
                    }
                } else if (achievement.requirements.car_level_up != 0) {
                    // Shows at least 1 even when the stat is 0.
                    progress = Mathf.Max(1, Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxCarLevel);
                    progressMax = achievement.requirements.car_level_up;
                } else if (achievement.requirements.car_count_level_10 != 0) {
                    progress = Mathf.Max(1, Utils.Services.Get<PlayerManager>().GetLocalPlayer().Level10CarCount);
                    progressMax = achievement.requirements.car_count_level_10;
                } else if (achievement.requirements.coins != 0) {
                    if (m_playerScAchievement != null) {
                        progress = Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxCollectCoins;
                        progressMax = achievement.requirements.coins;
                    }
                } else if (achievement.requirements.matches_won != 0) {
                    if (Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                        progress = Utils.Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.won;
                        progressMax = achievement.requirements.matches_won;
                    }
                } else if (achievement.requirements.goals_scored != 0) {
                    if (m_playerScAchievement != null) {
                        progress = GetPlayerScAchievementData("GOAL");
                        progressMax = achievement.requirements.goals_scored;
                    }
                } else if (achievement.requirements.assists != 0) {
                    if (m_playerScAchievement != null) {
                        progress = GetPlayerScAchievementData("ASSIST");
                        progressMax = achievement.requirements.assists;
                    }
                } else if (achievement.requirements.rank != 0) {
                    if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                        if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentRank != 0) {
                            // Rank progress is binary: 1 when the recorded rank is within the
                            // requirement, else 0. progressMax still holds the required rank, and
                            // showRankProgress tells the caller to draw it differently. Example:
                            // rank 3 against 10 gives 1 of 10.
                            progress = (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentRank <= achievement.requirements.rank ? 1 : 0);
                        }
                        progressMax = achievement.requirements.rank;
                        showRankProgress = true;
                    }
                } else if (achievement.requirements.tier != 0) {
                    if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null) {
                        if (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentTier != 0) {
                            // Same binary form as rank: 1 when the recorded tier is within the
                            // required tier, else 0.
                            progress = (ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentTier <= achievement.requirements.tier ? 1 : 0);
                        }
                        progressMax = achievement.requirements.tier;
                        showRankProgress = true;
                    }
                } else if (achievement.requirements.career_level_played != 0) {
                    progress = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().CareerModePlayedTimes;
                    progressMax = achievement.requirements.career_level_played;
                } else if (achievement.requirements.friends != 0) {
                    progress = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxFriends;
                    progressMax = achievement.requirements.friends;
                } else if (achievement.requirements.friend_match != 0) {
                    progress = ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().FriendMatch;
                    progressMax = achievement.requirements.friend_match;
                }

                // Caps progress at the maximum so the bar never overflows. Example: 12 goals
                // against a requirement of 10 shows 10 of 10.
                progress = Mathf.Min(progress, progressMax);
            }
        }

        /// <summary>
        /// Chooses the reward type in priority order gacha, gold, coins. A gacha roll with a
        /// non-empty table and a positive count reports amount 1. If none applies the ref values
        /// are left unchanged. The name must exist in loaded data, because the reward is read
        /// without a null check.
        /// </summary>
        public void GetReward(string name, ref int rewardAmount, ref RewardType rewardType) {
            AchievementReward achievementReward = m_data.GetAchievementReward(name);

            if (achievementReward.rewards.gacha_rolls != null &&
                !string.IsNullOrEmpty(achievementReward.rewards.gacha_rolls.table) &&
                 achievementReward.rewards.gacha_rolls.count > 0) {
                rewardAmount = 1;
                rewardType = RewardType.Gacha;
            } else if (achievementReward.rewards.gold != 0) {
                rewardAmount = achievementReward.rewards.gold;
                rewardType = RewardType.Gold;
            } else if (achievementReward.rewards.coins != 0) {
                rewardAmount = achievementReward.rewards.coins;
                rewardType = RewardType.Coin;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the achievement name; returns null for empty names,
        /// missing data or no match.
        /// </summary>
        public string GetBadgeImageName(string achievementName) {
            if (string.IsNullOrEmpty(achievementName)) {
                return null;
            }

            if (m_data != null) {
                for (int i = 0; i < m_data.datas.Length; i++) {
                    if (m_data.datas[i].achievementname == achievementName) {
                        return m_data.datas[i].icon;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// True only when the loaded data has an entry with exactly this name.
        /// </summary>
        public bool IsAchievementAvailable(string achievementName) {
            if (string.IsNullOrEmpty(achievementName)) {
                return false;
            }

            if (m_data != null) {
                for (int i = 0; i < m_data.datas.Length; i++) {
                    if (m_data.datas[i].achievementname == achievementName) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Treats empty names, missing data and unknown names as hidden. A known name is hidden
        /// when its hide flag is nonzero.
        /// </summary>
        public bool HideInBegin(string achievementName) {
            if (string.IsNullOrEmpty(achievementName)) {
                return true;
            }

            if (m_data != null) {
                for (int i = 0; i < m_data.datas.Length; i++) {
                    if (m_data.datas[i].achievementname == achievementName) {
                        return m_data.datas[i].hide != 0;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the gold amount of the first entry with this name, or 0 for empty names, missing
        /// data or no match.
        /// </summary>
        public int GetRewardHardCurrencyByName(string achievementName) {
            int rewardHardCurrency = 0;
            if (string.IsNullOrEmpty(achievementName)) {
                return rewardHardCurrency;
            }

            if (m_data != null) {
                for (int i = 0; i < m_data.datas.Length; i++) {
                    if (m_data.datas[i].achievementname == achievementName) {
                        rewardHardCurrency = m_data.datas[i].rewards.gold;
                        break;
                    }
                }
            }

            return rewardHardCurrency;
        }
        #region Reponse
        /// <summary>
        /// Computes whether to offer the rate-me screen: the claimed count plus one for this unlock
        /// must be at least 10 and a multiple of 5. Example: 9 claimed gives 10, shown; 10 gives
        /// 11, not shown; 14 gives 15, shown.
        /// </summary>
        private EventResult OnUnlockedAchievement(object evtResult) {
            //Complete achievement and count completed achievement, if count to 10, then , we need to open rating BOX
            bool bShowRateMe = ((GetClaimedRewardCount() + 1) >= 10 && (GetClaimedRewardCount() + 1) % 5 == 0);

            // If the pending name is empty or unknown, the unlock subscription stays active and
            // only the loading panel is hidden below.
            var achievement = m_data.GetAchievementReward(CurrentShowAchievementName);
            if (achievement != null) {
                // Stops listening before granting, so a later unlock response is handled only
                // after a new claim subscribes again.
                m_eventListener.StopListeningForEvent((uint)EGameEvents.Network_GotAchievementUnlock);
                if (achievement.rewards != null) {
                    GameInventoryServices.InventoryDataRoot inventoryData = new GameInventoryServices.InventoryDataRoot();
                    if (achievement.rewards.gacha_rolls != null &&
                        !string.IsNullOrEmpty(achievement.rewards.gacha_rolls.table) &&
                        achievement.rewards.gacha_rolls.count > 0) {
                        // listen to gift data
                        if (m_eventListener != null) {
                            // For gacha rewards it waits three seconds before listening for the
                            // gift list. The early return below leaves the loading panel up until
                            // OnGotGiftList hides it.
                            Utils.Services.Get<TimerManager>().Schedule(3.0f, (timer) => {
                                if (!m_eventListener.isListeningForEvent((uint)EGameEvents.Network_GotGiftList)) {
                                    m_eventListener.ListenForEvent((uint)EGameEvents.Network_GotGiftList, OnGotGiftList);
                                }
                            });
                        }
                        // Called directly here, because the gacha path shows no reward popup to
                        // attach the callback to.
                        if (bShowRateMe) {
                            OnCheckRateMeScreen(null);
                        }
                        return null;
                    } else if (achievement.rewards.gold != 0) {
                        // Gold is added to the local player, shown in a hard-currency popup and
                        // reported to analytics.
                        Utils.Services.Get<PlayerManager>().GetLocalPlayer().AddGold(achievement.rewards.gold);
                        inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
                        inventoryData.CurrencyData = new GameInventoryServices.CurrencyData();
                        inventoryData.CurrencyData.CurrencyType = "hard_currency";
                        inventoryData.CurrencyData.Amount = achievement.rewards.gold;
                        if (bShowRateMe) {
                            // Passing the rate-me check as the close callback makes it open only
                            // after the reward popup is closed.
                            PopupAchievementReward(inventoryData, new Action<GameObject>(OnCheckRateMeScreen));
                        } else {
                            PopupAchievementReward(inventoryData);
                        }
                        Utils.Services.Get<Service.CountlyService>().SendGoldPlayerGot("achievement", achievement.rewards.gold);
                    } else if (achievement.rewards.coins != 0) {
                        // Coins follow the same steps as gold, shown as soft currency.
                        Utils.Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(achievement.rewards.coins);
                        inventoryData.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
                        inventoryData.CurrencyData = new GameInventoryServices.CurrencyData();
                        inventoryData.CurrencyData.CurrencyType = "soft_currency";
                        inventoryData.CurrencyData.Amount = achievement.rewards.coins;
                        if (bShowRateMe) {
                            PopupAchievementReward(inventoryData, new Action<GameObject>(OnCheckRateMeScreen));
                        } else {
                            PopupAchievementReward(inventoryData);
                        }
                        Utils.Services.Get<Service.CountlyService>().SendCoinPlayerGot("achievement", achievement.rewards.coins);
                    }
                }
            }
            // End of listening for the achievement unlock request
            Utils.Services.Get<EventManager>().SendEvent((uint)EGameEvents.TopUIView_ShowLoadingPanel, false);

            return null;
        }

        /// <summary>
        /// Counts every entry with a taken reward, hidden ones included. m_data must be non-null,
        /// since it is read without a check.
        /// </summary>
        public int GetClaimedRewardCount() {
            int count = 0;
            for (int i = 0; i < m_data.datas.Length; i++) {
                if (m_data.datas[i].gotreward) {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Does nothing when the player may not see the rate-me prompt. Otherwise it hides the
        /// loading panel, which the gacha path leaves showing, and opens the rate-me popup
        /// asynchronously. The popup is moved to the last sibling with sorting overridden so it
        /// draws above other UI. The GameObject argument is not used.
        /// </summary>
        private void OnCheckRateMeScreen(GameObject uiobject) {
            if (!ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().CanShowRateMe) {
                return;
            }
            Utils.Services.Get<EventManager>().SendEvent((uint)EGameEvents.TopUIView_ShowLoadingPanel, false);
            Utils.Services.Get<RB.Data.RateMeService>().SetSpecialCareerLevel(false);
            PopupManager.Instance.LoadFromResThenShowWindowAsync<RateMeUI>("Assets/Bundles/UIPrefabs/Popup/RateMeUI.prefab", (p_popup)=>
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.GetComponent<Canvas>().overrideSorting = true;
            }, "ui_rateme", true, true, false, false);
        }

        /// <summary>
        /// Scans the claimed gifts and stops at the first change of kind "inventory_own".
        /// WonCarCount then rises by one per event, however many gifts carry such a change.
        /// Example: two gifts that each add a car still add 1.
        /// </summary>
        private EventResult OnClaimedGift(object evtResult) {
            var mGiftListData = evtResult as HTTPRequests.ClaimGift.GiftData[];

            if (mGiftListData == null) return null;

            bool bAddCar = false;
            for (int i = 0; i < mGiftListData.Length; i++) {

                if (bAddCar) {
                    break;
                }
                var giftData = mGiftListData[i];

                if (giftData != null && giftData.changes != null) {
                    for (int j = 0; j < giftData.changes.Length; j++) {
                        if (giftData.changes[j].kind == "inventory_own") {
                            bAddCar = true;
                            break;
                        }
                    }
                }
            }
            if (bAddCar) {
                ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().WonCarCount++;
                ELNONEX.Utils.Services.Get<PlayerManager>().GetLocalPlayer().SendStats();
            }
            return null;
        }

        /// <summary>
        /// Ignores the response until SetData has run. It copies the server entry of each known
        /// name into the data, leaving names absent from the response as they were, then
        /// post-processes and announces the update.
        /// </summary>
        private EventResult OnGotAchievementListData(object evtResult) {
            if (m_data == null) return null;

            HTTPRequests.AchievementListRequest.AchievementListDataRoot dataRoot = evtResult as HTTPRequests.AchievementListRequest.AchievementListDataRoot;
            if (dataRoot == null) {
                RiDebug.LogError("Failed to get achievement data");
                return null;
            }

            for (int i = 0; i < m_rewardAchievemtNames.Length; i++) {
                var aData = dataRoot.GetData(m_rewardAchievemtNames[i]);
                if (aData != null) {
                    m_data.SetAchievementData(aData);
                }
            }
            m_data.PostProcess();
            Utils.Services.Get<EventManager>().SendEvent((uint)EGameEvents.Lobby_AchievementRewardUpdated);
            return null;
        }

        /// <summary>
        /// Hides the loading panel and drops the one-time gift-list subscription, so later gift
        /// lists are ignored until something subscribes again.
        /// </summary>
        private EventResult OnGotGiftList(object evtData) {
            // End listening for gift request
            Utils.Services.Get<EventManager>().SendEvent((uint)EGameEvents.TopUIView_ShowLoadingPanel, false);
            if (m_eventListener != null) {
                m_eventListener.StopListeningForEvent((uint)EGameEvents.Network_GotGiftList);
            }
            return null;
        }

        /// <summary>
        /// Drops any pending gift-list subscription on restart, so a stale wait does not survive
        /// into the new session.
        /// </summary>
        private EventResult OnEngineRestart(object evtData) {
            if (m_eventListener != null) {
                m_eventListener.StopListeningForEvent((uint)EGameEvents.Network_GotGiftList);
            }
            return null;
        }

        /// <summary>
        /// Waits three seconds after lobby init, then runs the free-gacha, tier and friend checks
        /// in that order.
        /// </summary>
        private EventResult OnLobbyInit(object evtData) {
            //We need to check if  free_gacha_1 / free_gacha_2 / free_gacha_3 check if exist. if yes, we need to open gift.
            Utils.Services.Get<TimerManager>().Schedule(3.0f, (timer) => {
                CheckReceivableReward();
                CheckUpdatePlayerTier();
                CheckFriends();
            });
            return null;
        }

        /// <summary>
        /// On each profile update it first resets the win streak if a loss was recorded, then
        /// requests the per-match stat counters. The callback replaces the stored counters only
        /// when the response is non-null.
        /// </summary>
        private EventResult OnGetProfile(object evtData) {
            //Check won streak.
            CheckWonStreak();
            {
                GetScAchievement.Send(Utils.Services.Get<PlayerManager>().GetLocalPlayer().UserId, OnUpdatePlayerScAchievementsInfo);
            }

            return null;
        }

        /// <summary>
        /// Keeps the best, lowest, tournament rank. It replaces the stored rank when none is stored
        /// yet (0) or the new rank is equal or lower, then sends stats and announces an update.
        /// Example: stored 5 and new 3 gives 3; new 7 leaves 5; a new rank of 0 is ignored.
        /// </summary>
        private EventResult OnTournamentGetEventFinishReward(object evtData) {
            var evtResult = evtData as TournamentService.EventFinishPlayerReward;
            if (evtResult == null) {
                return null;
            }

            if (Utils.Services.Get<PlayerManager>().GetLocalPlayer() != null && evtResult.PlayerRank > 0) {
                if (Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentRank == 0 ||
                    Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentRank >= evtResult.PlayerRank) {
                    Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentRank = evtResult.PlayerRank;
                    Utils.Services.Get<PlayerManager>().GetLocalPlayer().SendStats();
                    Utils.Services.Get<EventManager>().SendEvent((uint)EGameEvents.Lobby_AchievementRewardUpdated);
                }
            }

            return null;
        }

        /// <summary>
        /// The event payload must be a boxed int; a null payload is ignored.
        /// </summary>
        private EventResult OnPlayerGetNewTier(object evtData) {
            if (evtData == null) {
                return null;
            }

            this.UpdatePlayerTier((int)evtData);

            return null;
        }

        private EventResult OnFriendUpdate(object evtData) {
            CheckFriends();
            return null;
        }

        #endregion

        /// <summary>
        /// Returns 0 when there are no counters; unknown keys also give 0, through
        /// GetAchievementValue.
        /// </summary>
        private int GetPlayerScAchievementData(string key)
        {
            if (m_playerScAchievement == null)
            {
                return 0;
            }
            return m_playerScAchievement.GetAchievementValue(key);
        }

        /// <summary>
        /// A null response keeps the previous counters, so progress does not drop to zero after a
        /// failed request.
        /// </summary>
        private void OnUpdatePlayerScAchievementsInfo(AchievementData data)
        {
            if (data == null)
            {
                return;
            }
            m_playerScAchievement = data;
        }
        /// <summary>
        /// Keeps the best, lowest, tier number. It stores newTier when no tier is stored (0) or the
        /// new one is lower, then sends stats. Example: current 4 and new 2 gives 2; new 6 leaves
        /// 4; newTier 0 is ignored.
        /// </summary>
        public void UpdatePlayerTier(int newTier) {
            int currentTier = Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentTier;

            if (newTier == 0) {
                return;
            }

            if (currentTier > newTier || currentTier == 0) {
                Utils.Services.Get<PlayerManager>().GetLocalPlayer().TournamentTier = newTier;
                Utils.Services.Get<PlayerManager>().GetLocalPlayer().SendStats();
            }
        }

        /// <summary>
        /// Converts the server's tier string through TournamentService and passes it to
        /// UpdatePlayerTier; a missing player entry or empty tier string skips the update.
        /// </summary>
        public void CheckUpdatePlayerTier() {
            PlayerManager playerMgr = Utils.Services.Get<PlayerManager>();
            if (playerMgr != null) {
                var playerData = playerMgr.GetPlayerRankedData(playerMgr.GetLocalPlayerUserID());
                if (playerData != null && !string.IsNullOrEmpty(playerData.tier)) {
                    this.UpdatePlayerTier(Utils.Services.Get<TournamentService>().GetTierNumByServerFormat(playerData.tier));
                }
            }
        }

        /// <summary>
        /// Runs from the delayed lobby check and on every FriendListUpdate event; a null friend
        /// list ends it at once.
        /// </summary>
        public void CheckFriends() {
            List<HTTPRequests.GetFriends.FriendListData> data = Utils.Services.Get<FriendsService>().GetFriendsList();
            if (data == null) {
                return;
            }
            int FriendCount = data.Count;
            if (FriendCount > 0 && FriendCount != Utils.Services.Get<PlayerManager>().GetLocalPlayer().MaxFriends) {
            }
        }
    }
}
