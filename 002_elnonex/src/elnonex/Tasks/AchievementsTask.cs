/*
 * Runs a lobby screen with three tabs (achievement list, friend-referral bonus and invite-code
 * entry), reacting to UI, network and tutorial events registered in the constructor. Showing the
 * screen rebuilds the achievement rows from AchievementService and may move off the code tab. The
 * bonus tab requests profiles for the referrer and for each referral user, keeps the pending ids
 * in a waiting list, and adds, updates or removes one bonus row per profile as replies arrive. The
 * popup block is lifted once that list empties. Reward claims go out as network requests and are
 * resolved in their reply handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using ELNONEX.RB.Data;
using ELNONEX.HTTPRequests;

namespace ELNONEX.Tasks
{
    public class AchievementsTask : Task
    {
        /// <summary>
        /// Replaced by the view's Loaded and Destroyed events, and set to null when the event
        /// carries no data; Show returns early on null.
        /// </summary>
        AchievementsView m_view = null;
        /// <summary>
        /// User ids whose profile requests are still pending. CheckLoadedProfile removes each id as
        /// its reply is handled, and the popup block is released when the list is empty.
        /// </summary>
        List<long> m_waitingLoadProflie = new List<long>();
        /// <summary>
        /// User ids that currently have a friend bonus row, so a repeated profile reply updates
        /// that row instead of adding a second one.
        /// </summary>
        List<long> m_rewardUserId = new List<long>();
        const int MaxCareerModeLevels = 10;
        const string LOCKED_BADGE = "LOCKED_BADGE";
        /// <summary>
        /// Index of the active tab, compared against the view's TAB_ constants; always change it
        /// through SetTab so it stays in step with the view.
        /// </summary>
        private int m_currentTabIndex = 0;
        /// <summary>
        /// Gift id of the friend bonus claim in progress; -1 means none. It is matched against the
        /// ids in the claim reply.
        /// </summary>
        private int m_rewardCurrent = -1;

        public AchievementsTask()
        {
            // The view is fetched and preloaded at construction, so it exists before the first
            // Show.
            m_view = MainUiManager.Instance.GetUi<AchievementsView>("converted/AchievementsUi.prefab");
            m_view.Preload();

            //Achievement            
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_ToggleAchievement, OnToggleAchievement);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_ToggleFriendBonus, OnToggleFriendBonus);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_ToggleCode, OnToggleCode);
            // Both view lifecycle events go to the same handler, which takes the view from the
            // event data.
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_Loaded, OnAchievementChanged, true);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_Destroyed, OnAchievementChanged, true);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_BackPressed, OnBackPressed);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_ClaimReward, OnCollectClick);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_DisplayClicked, OnBadgeDisplayClicked);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_BadgeSlotClicked, OnCurrentBadgeClicked);
            ListenForEvent(EGameEvents.Network_GotAchevementsRewardSuccess, GotAchevementsRewardSuccess);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_ACHIEVEMENT_COLLECT_BUTTON, OnGetCollectButtonMaskData);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_ACHIEVEMENT_NEXT_TARGET, OnGetNextAchievementMaskData);
            ListenForEvent(EGameEvents.FTUE_COLLECT_ACHIEVEMENT, OnFtueClaimReward);

            //Code
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_InviteCodeClicked, OnInviteCodeClicked);
            ListenForEvent(EGameEvents.Network_SendInviteCode, OnNetworkSendInviteCode);
            ListenForEvent(EGameEvents.Friend_RewardPagePrepareComplete, OnRewardPagePrepareComplete);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_FriendBonusClaimClicked, OnFriendBonusClaimClicked);
        }

        public override void Destroy()
        {
            // Base cleanup runs first, then the view is destroyed if one is still held.
            base.Destroy();
            if (null != m_view)
            {
                m_view.Destroy();
            }
        }

        public override void Pause()
        {
            Show(false);
        }

        /// <summary>
        /// Resuming goes through Show, so the achievement list is rebuilt and the code tab check
        /// runs again.
        /// </summary>
        public override void Resume()
        {
            Show(true);
        }

        public override void Show(bool show)
        {
            if (null == m_view)
            {
                return;
            }

            if (show)
            {
                // Transition, notifications and music come first; the list rebuild and tab check
                // follow on the already visible view.
                m_view.TransitionIn();
                Services.Get<EventManager>().SendEvent(EGameEvents.ACHIEVEMENTS_CLICK, true);
                Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_PLAY_MUSIC_COMMAND, MusicIDs.LOBBY_ACHIEVEMENTS);
                Services.Get<EventManager>().SendEvent(EGameEvents.LOBBY_LOOP_MUSIC, false);
                SetupAchievement();

                SetupCode();
            }
            else
            {
                m_view.TransitionOut();
            }
        }

        public override void Update(float deltaTime)
        {
        }

        /// <summary>
        /// Clears the rows first so a rebuild never duplicates them. If the service, its name list
        /// or its visible map is missing or empty, it returns early and the list stays empty. The
        /// name list only gates the build; the rows come from the visible-achievements map.
        /// </summary>
        private void SetupAchievement()
        {
            m_view.ClearAchievements();

            AchievementService tempAchievementService = Services.Get<AchievementService>();
            if (tempAchievementService == null)
            {
                return;
            }

            string[] tempAchievementNames = tempAchievementService.GetrewardAchievemtNames();
            if (tempAchievementNames == null || tempAchievementNames.Length == 0)
            {
                return;
            }

            Dictionary<int, AchievementReward> tempAchievementReward = tempAchievementService.GetCurrentVisibleAchievements();
            if (tempAchievementReward == null)
            {
                return;
            }

            int tempCurrent = 0;
            int tempEnd = 1;
            int tempReward = 0;
            int tempAcievementDescribeText = 0;
            int tempCurrentStar = 0;
            bool tempHundredPercentComplete = false;
            AchievementService.RewardType tempRewardType = AchievementService.RewardType.Coin;
            AchievementService.RewardStates tempRewardState = AchievementService.RewardStates.Normal;
            string tempBadgeSprite = string.Empty;
            bool tempBadgeLocked = false;

            // Sorted by reward state, using the enum's underlying order. OrderBy is stable, so
            // achievements in the same state keep the dictionary's enumeration order.
            var tempReward2 = tempAchievementReward.OrderBy(objDic => tempAchievementService.GetRewardState(objDic.Value.achievementname));
            foreach (var item in tempReward2)
            {
                if (item.Value == null)
                {
                    continue;
                }
                // The displayed star count is one below the stored count, unless the achievement
                // is at the maximum with its reward already taken and nothing left to claim. For
                // example, a stored count of 2 below the maximum shows as 1.
                tempCurrentStar = item.Value.stars;
                if (tempCurrentStar != AchievementService.MAX_STARS_NUMBER)
                {
                    tempCurrentStar--;
                }
                else if (!item.Value.gotreward || tempAchievementService.CheckAchievementClaimable(item.Value.achievementname))
                {
                    tempCurrentStar--;
                }

                // ach_1 with its reward taken always shows 3 stars, overriding the value computed
                // above.
                if (item.Value.achievementname == "ach_1" && item.Value.gotreward == true)
                {
                    tempCurrentStar = 3;
                }

                // Reset on each pass so GetProgress starts from 0, 1 and false, and never sees the
                // previous achievement's values.
                tempCurrent = 0;
                tempEnd = 1;
                tempHundredPercentComplete = false;

                tempRewardState = tempAchievementService.GetRewardState(item.Value.achievementname);
                tempAcievementDescribeText = tempAchievementService.GetAchievementDescribe(item.Value.achievementname);
                tempAchievementService.GetProgress(item.Value.achievementname, ref tempCurrent, ref tempEnd, ref tempHundredPercentComplete);
                tempAchievementService.GetReward(item.Value.achievementname, ref tempReward, ref tempRewardType);
                // The badge sprite and locked flag are passed as their initial empty and false
                // values for every row.
                m_view.AddAchievementItem(
                    item.Value.achievementname,
                    tempAcievementDescribeText,
                    tempCurrent,
                    tempEnd,
                    tempReward,
                    tempRewardType,
                    tempRewardState,
                    tempBadgeSprite,
                    tempBadgeLocked,
                    tempHundredPercentComplete,
                    tempCurrentStar);
            }
        }

        /// <summary>
        /// Runs when the reward page reports it is prepared. It queues and requests the referrer's
        /// profile (when ReferredBy is nonzero) and then each referral user's profile; replies
        /// arrive through OnGotOthersProfile while the bonus tab listens.
        /// </summary>
        private void SetupFriendBonus()
        {


            if (Services.Get<PlayerManager>().GetLocalPlayer().ReferredBy != 0)
            {
                AddWaitingLoadUserId(Services.Get<PlayerManager>().GetLocalPlayer().ReferredBy);
                Services.Get<PlayerManager>().UpdateProfile(Services.Get<PlayerManager>().GetLocalPlayer().ReferredBy);
            }

            var tempData = Services.Get<InviteRewardService>().GetReferralData();
            if (tempData != null && tempData.Length > 0)
            {
                long tempID = 0;
                for  (int i = 0; i < tempData.Length; i++)
                {
                    // long.Parse throws FormatException on a non-numeric user field, which stops
                    // the loop before the remaining users are queued.
                    tempID = long.Parse(tempData[i].data.user);
                    AddWaitingLoadUserId(tempID);
                    Services.Get<PlayerManager>().UpdateProfile(tempID);
                }
            }

            // Called with the default id 0, so this only releases the popup block when no profile
            // was queued.
            CheckLoadedProfile();
        }

        /// <summary>
        /// Deduplicates, so a user who is both the referrer and in the referral data is waited for
        /// once.
        /// </summary>
        private void AddWaitingLoadUserId(long userId)
        {
            if (!m_waitingLoadProflie.Contains(userId))
            {
                m_waitingLoadProflie.Add(userId);
            }
        }

        private void SetupCode()
        {
            // A player who already has a referrer is moved from the code tab to the achievement
            // tab whenever the screen is shown.
            if (Services.Get<PlayerManager>().GetLocalPlayer().ReferredBy != 0 && m_currentTabIndex == m_view.TAB_FRIEND_CODE)
            {
                SetTab(m_view.TAB_ACHIEVEMENT);
            }
        }

        private void SetTab(int index)
        {
            m_currentTabIndex = index;
            m_view.SetPanel(index);
        }

        private EventResult OnToggleAchievement(object evtData)
        {            
            // Selecting the tab that is already active does nothing.
            if (m_currentTabIndex != m_view.TAB_ACHIEVEMENT)
            {
                SetTab(m_view.TAB_ACHIEVEMENT);
            }

            return null;
        }      

        private EventResult OnToggleFriendBonus(object evtData)
        {
            if (m_currentTabIndex != m_view.TAB_FRIEND_BONUS)
            {
                SetTab(m_view.TAB_FRIEND_BONUS);
                // Profile replies are only handled while the bonus tab is active. Pressing the tab
                // again while already on it stops listening, once no profile replies are pending,
                // instead of reloading.
                ListenForEvent(EGameEvents.Network_GotOthersProfile, OnGotOthersProfile);
                //FriendBonus                
                Services.Get<InviteRewardService>().ResetData();
            }
            else if (m_waitingLoadProflie.Count == 0)
            {
                StopListeningForEvent(EGameEvents.Network_GotOthersProfile);
            }

            return null;
        }

        private EventResult OnToggleCode(object evtData)
        {
            if (m_currentTabIndex != m_view.TAB_FRIEND_CODE)
            {
                SetTab(m_view.TAB_FRIEND_CODE);
            }
            return null;
        }

        private EventResult OnAchievementChanged(object evtData)
        {
            // A non-null payload that is not an AchievementsView throws InvalidCastException.
            m_view = evtData == null ? null : (AchievementsView)evtData;
            return null;
        }

        private EventResult OnBackPressed(object evtData)
        {
            // Releases the popup block, plays the click sound, sends the gift list request and
            // notifies the tutorial. It does not hide the view itself.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_BLOCK_POPUP, false); //unlock
            Services.Get<EventManager>().SendEvent(EGameEvents.AUDIO_PLAY_EVENT);
            GiftList.Send();
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_BACK_BUTTON_PRESSED);
            return null;
        }

        private EventResult OnCollectClick(object evtData)
        {
            // Only a string payload, the achievement name, is acted on; any other payload is
            // ignored.
            if (evtData is string)
            {
                AchievementService tempAchievementService = Services.Get<AchievementService>();
                if (tempAchievementService == null)
                {
                    return null;
                }

                // The collect button is hidden before the claim is sent, so it cannot be pressed
                // again while the request is pending. The success reply rebuilds the list.
                m_view.ShowCollectButton((string)evtData, false);                
                tempAchievementService.ClaimAchievementReward((string)evtData);
            }
            return null;
        }
        private EventResult GotAchevementsRewardSuccess(object evtResult)
        {
            // Rebuilding reflects the claimed reward's new state and star count, and the tutorial
            // check then runs against the updated rows.
            SetupAchievement();
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_TRIGGER_ACHIEVEMENT_CHECK);
            return null;
        }

        private EventResult OnGetCollectButtonMaskData(object eventData)
        {
            // Hands the tutorial the view's mask data for highlighting the collect button.
            EventResult result = new EventResult(true, m_view.GetFtueCollectButtonMaskData());
            return result;
        }

        private EventResult OnGetNextAchievementMaskData(object eventData)
        {
            EventResult result = new EventResult(true, m_view.GetFtueNextAchievementMaskData());
            return result;
        }

        private EventResult OnFtueClaimReward(object eventData)
        {
            // A tutorial-driven claim takes the same path as a click, using the claim data the
            // view supplies; a non-string value is ignored there.
            OnCollectClick(m_view.GetFtueClaimData());
            return null;
        }

        private EventResult OnBadgeDisplayClicked(object eventData)
        {
            return null;
        }

        private EventResult OnCurrentBadgeClicked(object eventData)
        {
            return null;
        }

        /// <summary>
        /// The self-referral check runs before the empty check, so when the local ReferralCode is
        /// also empty, empty input is reported as SELF_REFER.
        /// </summary>
        private EventResult OnInviteCodeClicked(object eventData)
        {            
            if (Services.Get<PlayerManager>().GetLocalPlayer().ReferralCode == m_view.GetInputInviteCode())
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.FRIEND_CODE_INPUT_ERROR, ELNONEX.RB.InviteCodeErrorType.SELF_REFER);
                return null;
            }
            if (string.IsNullOrEmpty(m_view.GetInputInviteCode()))
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.FRIEND_CODE_INPUT_ERROR, ELNONEX.RB.InviteCodeErrorType.CODE_NOT_FOUND);
                return null;
            }

            // Blocks popups while the code request is in flight.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_BLOCK_POPUP, true);
            SendInviteCode.Send(m_view.GetInputInviteCode());
            return null;
        }

        private EventResult OnNetworkSendInviteCode(object eventData)
        {
            // Only an InviteCodeRoot reply moves the player to the achievement tab; other payloads
            // leave the tab unchanged.
            if (eventData is SendInviteCode.InviteCodeRoot)
            {
                SetTab(m_view.TAB_ACHIEVEMENT);
            }
            return null;
        }

        private EventResult OnRewardPagePrepareComplete(object eventData)
        {
            SetupFriendBonus();
            return null;
        }

        private EventResult OnFriendBonusClaimClicked(object eventData)
        {
            // The payload must be a boxed int; unboxing anything else throws. A value of -1 means
            // there is nothing to claim and no request is sent.
            m_rewardCurrent = (int)eventData;
            if (m_rewardCurrent == -1)
            {
                return null;
            }

            // The claim listener is registered per claim and removed only when a reply contains
            // the matching gift id.
            ListenForEvent(EGameEvents.Network_GotClaimGift, OnClaimedGift);
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_BLOCK_POPUP, true);
            ClaimGift.Send(m_rewardCurrent);
            return null;
        }

        private EventResult OnClaimedGift(object eventData)
        {
            // The block is released on every reply, but a reply without the current id keeps the
            // listener registered.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_BLOCK_POPUP, false);
            ClaimGift.GiftData[] tempData = (ClaimGift.GiftData[])eventData;

            for (int i = 0; i < tempData.Length; i++)
            {
                if (tempData[i].id == m_rewardCurrent)
                {
                    StopListeningForEvent(EGameEvents.Network_GotClaimGift);

                    int amount = 0;

                    // Only the first change entry is read and treated as a premium currency
                    // amount, credited here as the server did; if it is not an integer no reward
                    // popup is shown.
                    if (Int32.TryParse(tempData[i].changes[0].data, out amount))
                    {
                        Services.Get<PlayerManager>().GetLocalPlayer().AddGold(amount);
                        var items = new List<GameInventoryServices.InventoryDataRoot>();
                        GameInventoryServices.InventoryDataRoot inventoryEntry = new GameInventoryServices.InventoryDataRoot();
                        inventoryEntry.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
                        inventoryEntry.CurrencyData = new GameInventoryServices.CurrencyData();
                        inventoryEntry.CurrencyData.CurrencyType = "hard_currency";
                        inventoryEntry.CurrencyData.Amount = amount;
                        items.Add(inventoryEntry);
                        // Shows one hard-currency entry; the popup's close callback resets
                        // InviteRewardService data.
                        PopupManager.Instance.ShowRewardUI(items, (gameObj) => {
                            Services.Get<InviteRewardService>().ResetData();
                        }, true);
                    }

                    return null;
                }
            }

            return null;
        }

        private EventResult OnGotOthersProfile(object eventData)
        {
            // Profiles for the referrer, or for users found in the referral data, are processed.
            // Any other profile is ignored and is not removed from the waiting list.
            HTTPRequests.GetProfile.ProfileDataRoot tempProfileDataRoot = (HTTPRequests.GetProfile.ProfileDataRoot)eventData;

            if (tempProfileDataRoot != null)
            {
                ClaimGift.GiftReferralData tempData;
                LocalPlayerCtrl tempPlayerData = Services.Get<PlayerManager>().GetLocalPlayer();
                if (tempProfileDataRoot.userId == tempPlayerData.ReferredBy) 
                {
                    CheckClaimAll(tempProfileDataRoot);
                } 
                else 
                {
                    tempData = Services.Get<InviteRewardService>().GetReferralData(tempProfileDataRoot.userId.ToString());
                    if (tempData != null)
                    {
                        CheckClaimAll(tempProfileDataRoot);
                    }                   
                }                
            }
            return null;
        }

        private void CheckClaimAll(HTTPRequests.GetProfile.ProfileDataRoot profileData)
        {           
            // IsClaimAllGift is given the user id and profile level. While gifts remain, the row
            // is added or updated; once all are claimed, the row and its tracked id are removed.
            if (!Services.Get<InviteRewardService>().IsClaimAllGift(profileData.userId, profileData.data.level))
            {
                CreateFriendBonusUnit(profileData.userId); 
            } 
            else 
            {
                m_view.RemoveFriendBonusItem(profileData.userId);
                m_rewardUserId.Remove(profileData.userId);
            }

            // Whichever branch ran, this profile counts as loaded.
            CheckLoadedProfile(profileData.userId);
        }

        /// <summary>
        /// With waiting ids {5, 9}, a reply for 5 leaves {9} and the block stays. A reply for 9
        /// empties the list and releases the block. An id that is not waiting only triggers the
        /// emptiness check.
        /// </summary>
        private void CheckLoadedProfile(long userID = 0)
        {
            if (m_waitingLoadProflie.Contains(userID))
            {
                m_waitingLoadProflie.Remove(userID);
            }
            if (m_waitingLoadProflie.Count == 0)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_BLOCK_POPUP, false);
            }
        }

        private void CreateFriendBonusUnit(long userId)
        {
            // A user whose item is shown is updated in place on later loads rather than added
            // again.
            if (m_rewardUserId.Contains(userId))
            {
                m_view.UpdateFriendBonusItem(Services.Get<PlayerManager>().GetProfile(userId));
            }
            else
            {                
                m_rewardUserId.Add(userId);

                m_view.AddFriendBonusItem(Services.Get<PlayerManager>().GetProfile(userId));
            }
        }
    }
}
