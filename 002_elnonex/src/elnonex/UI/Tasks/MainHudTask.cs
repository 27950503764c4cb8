/*
 * Drives the lobby's main HUD. It loads the HUD view, subscribes to many game events and turns
 * each one into a view update or a query answer. Push events write values into m_view and return
 * null; query events read positions or FTUE mask rectangles from the view and return them in
 * EventResult(true, value). m_view can be swapped or set to null by the HUD loaded/destroyed
 * events. The chat service exists only after preload finishes. Show toggles the view transition
 * and a shop-VFX timer, and Pause, Resume and the podium event all go through it. Achievement
 * badges depend on the IsShowAchievement flag, which gift-list and garage-notification events turn
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Networking.Realtime;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
    public class MainHudTask : ELNONEX.StateManagement.Task
    {
        //// FIELDS //////////////////////////////////////////////////////////////////////////////////
        private ELNONEX.UI.Views.MainHudView     m_view;
        /// <summary>
        /// Created in OnPreloadFinished, so it is null until preload completes; Update, Destroy and
        /// the mini-chat code check for null before using it.
        /// </summary>
        private MiniChatService             m_chatService;
        /// <summary>
        /// Master switch for the daily bonus button. Only OnForceShowDailyBonus changes it, and
        /// OnShowDailyBonus ANDs its request with it.
        /// </summary>
        private bool IsShowDailyBonus       = true;
        /// <summary>
        /// Starts false. OnGotGiftList sets it to true, and UpdateAchievementNotifis can set it
        /// back to false; while it is false and the achievement FTUE has been seen, the achievement
        /// badge stays at zero.
        /// </summary>
        private bool IsShowAchievement      = false;
        /// <summary>
        /// Handle of the shop-VFX timer scheduled by Show(true). It is removed and nulled on hide
        /// and on Destroy, so the callback does not keep touching the view.
        /// </summary>
        private Timer vfxLoop;


        //// CONSTRUCTORS ////////////////////////////////////////////////////////////////////////////
        public MainHudTask()
        {
            // The view comes back at once, but its contents are preloaded asynchronously; the chat
            // service and the initial values are only set up in OnPreloadFinished.
            m_view = MainUiManager.Instance.GetUi<ELNONEX.UI.Views.MainHudView>("converted/MainHud.prefab");
            m_view.Preload(OnPreloadFinished);

            // Handlers that only update the view return null. Query handlers such as the coin
            // position or mask-data events return EventResult(true, value) so the sender gets the
            // value back.
            ListenForEvent(EGameEvents.UI_HUD_SetSettingButton, OnSetSettingButton, true);
            ListenForEvent(EGameEvents.UI_HUD_Loaded, OnHudChanged, true);
            ListenForEvent(EGameEvents.UI_HUD_Destroyed, OnHudChanged, true);
            ListenForEvent(EGameEvents.Lobby_PlayerNameChanged, OnPlayerNameChanged, true);
            ListenForEvent(EGameEvents.Network_GotProfile, OnGetProfile, false);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_BACK_BUTTON, OnGetBackButtonMaskData, false);
            ListenForEvent(EGameEvents.UI_HUD_GetCoinPosition, OnGetCoinPosition, true);
            ListenForEvent(EGameEvents.UI_HUD_SetCoin, OnSetCoin, true);
            ListenForEvent(EGameEvents.UI_HUD_SetGold, OnSetGold, true);
            ListenForEvent(EGameEvents.UI_HUD_SetPart, OnSetPart, true);

            ListenForEvent(EGameEvents.UI_HUD_ShowDailyBonus, OnShowDailyBonus, false);
            ListenForEvent(EGameEvents.UI_HUD_ForceShowDailyBonus, OnForceShowDailyBonus, false);
            ListenForEvent(EGameEvents.UI_HUD_SetDailyBonusIsClaiming, OnSetDailyBonusIsClaiming, false);
            ListenForEvent(EGameEvents.UI_HUD_SetDailyBonusIsReadyToClaim, OnSetDailyBonusIsReadyToClaim, false);
            ListenForEvent(EGameEvents.UI_HUD_SetDailyBonusTime, OnSetDailyBonusTime, false);
            ListenForEvent(EGameEvents.UI_HUD_ShowTopBar, OnShowTopBar, false);
            ListenForEvent(EGameEvents.UI_HUD_ShowBackButton, OnShowBackButton, false);

            ListenForEvent(EGameEvents.FB_Update_Profile_Image, OnUpdateFacebookProfileImage, false);

            ListenForEvent(EGameEvents.Network_GotAchevementsRewardSuccess, OnGotAchevementsRewardSuccess, false);
            ListenForEvent(EGameEvents.UI_ACHIEVEMENTS_UpdateAchievements, OnUpdateAchievements, false);

            ListenForEvent(EGameEvents.UI_HUD_HideNavButtons, OnHideNavButtons, false);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_GARAGE_BUTTON, OnGetGarageButtonMaskData, true);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_SHOP_BUTTON, OnGetShopButtonMaskData, false);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_ACHIEVEMENT_BUTTON, OnGetAchievementButtonMaskData, true);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_TRAINING_BUTTON, OnGetTrainingButtonMaskData, false);

            ListenForEvent(EGameEvents.UI_HUD_SetCarImage, OnSetCarImage, true); // set car image has to be called after UI_HUD_Loaded
            ListenForEvent(EGameEvents.UI_HUD_SetGarageNotifs, OnSetGarageNotifs, true);
            ListenForEvent(EGameEvents.UI_HUD_ShowBottomTabs, OnShowBottomTabs, true);
            ListenForEvent(EGameEvents.UI_HUD_GetBackButtonSize, OnGetBackButtonSize, true);
            ListenForEvent(EGameEvents.Network_GotGiftList, OnGotGiftList, false);

            ListenForEvent(EGameEvents.UI_HUD_ShowTopBarButtons, OnShowTopBarButtons, false);
            ListenForEvent(EGameEvents.UI_HUD_SetTitle, OnSetTitle, false);
            ListenForEvent(EGameEvents.Chat_NotificationsUpdate, OnChatNotifUpdate, false);
            // Public-channel chat notifications and friend chat notifications share one handler,
            // because both feed the same friend/notification indicator through UpdateNotifCount.
            ListenForEvent(EGameEvents.UI_Friend_ChatNotification, OnChatNotifUpdate, false);
            ListenForEvent(EGameEvents.Network_GotRecievedFriendRequests, OnGotRecievedFriendRequests, false);
            ListenForEvent(EGameEvents.FriendRequestListUpdate, OnGotPendingFriendRequests, false);
            ListenForEvent(EGameEvents.UI_HUD_GetSoftCurrencyPosition, OnGetSoftCurrencyPosition, true);
            ListenForEvent(EGameEvents.UI_HUD_GetHardCurrencyPosition, OnGetHardCurrencyPosition, true);
            ListenForEvent(EGameEvents.UI_HUD_GetPartCurrencyPosition, OnGetPartCurrencyPosition, true);
            ListenForEvent(EGameEvents.UI_HUD_StartAnimAmount, AnimAmountStart, false);

            ListenForEvent(EGameEvents.UI_HUD_MiniChatButtonClicked, OnMiniChatButtonClicked, false);
            ListenForEvent(EGameEvents.ChestAnimation_PodiumRotateStart, OnPodiumRotateStart, false);
        }

        //// INTERFACE ///////////////////////////////////////////////////////////////////////////////
        private void OnPreloadFinished()
        {
            // Other listeners are told the HUD has loaded before its values are filled in.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_HUD_NotifLoadFinished, false);
            // The daily bonus starts hidden whatever IsShowDailyBonus holds; it appears only when
            // a show or force-show event arrives.
            m_view.ShowDailyBonus(false);
            // The service is built from the view's message views, so it can only be created after
            // preload has produced them.
            m_chatService = new MiniChatService(m_view.MiniChatMessageViews);
            UpdateMiniChatText();
            UpdateAllValues();
        }

        public override void Destroy()
        {
            // The base task is torn down first, then the view, the chat service and the VFX timer,
            // so no timer callback fires against a destroyed view.
            base.Destroy();
            if (null != m_view)
            {
                m_view.Destroy();
            }

            if (m_chatService != null)
            {
                m_chatService.Destroy();
            }
            if (vfxLoop != null)
            {
                Services.Get<TimerManager>().Remove(vfxLoop);
                // Clearing the handle lets a later Show(true) schedule a fresh timer.
                vfxLoop = null;
            }
        }

        public override void Pause()
        {
            Show(false);
        }

        public override void Resume()
        {
            Show(true);
        }

        /// <summary>
        /// Showing re-syncs state that may have changed while hidden: top bar, top-bar buttons, an
        /// empty title (id 0), notification badges, the chat label and the rank.
        /// </summary>
        public override void Show(bool show)
        {
            if (show)
            {
                m_view.TransitionIn();
                OnShowTopBar(true);
                OnShowTopBarButtons(true);
                OnSetTitle(0);
                UpdateNotifCount();
                UpdateMiniChatText();
                InitRank();

                m_view.PlayShopVFX();

                // The null check means repeated Show(true) calls add only one timer. Show(false)
                // removes it and clears the handle so the next show can schedule again.
                if (vfxLoop == null)
                {
                    vfxLoop = Services.Get<TimerManager>().Schedule(10, (timer) => {
                        m_view.PlayShopVFX();
                    }, null, true);
                }
            }
            else
            {
                if (vfxLoop != null)
                {
                    Services.Get<TimerManager>().Remove(vfxLoop);
                    vfxLoop = null;
                }

                m_view.TransitionOut();
            }
            // Sent on both show and hide, carrying the show flag, so FTUE logic can react either
            // way.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_CheckFTUE_AfterTransitionIn, show);
        }

        public override void Update(float deltaTime)
        {
            // The chat service is ticked every frame once preload has created it.
            if (m_chatService != null)
            {
                m_chatService.Update();
            }
        }

        //// INTERNALS ///////////////////////////////////////////////////////////////////////////////
        private void UpdateAllValues()
        {
            // m_view becomes null after a UI_HUD_Destroyed event, and this method is reached from
            // several events, so it must bail out.
            if (m_view == null)
            {
                return;
            }
            LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();
            m_view.SetCurrencies(player.Gold, player.Part, player.Coin);
            m_view.SetUserName(player.Name);
            // The XP table is indexed by level: entry level-1 is the XP target of the current
            // level and entry level-2 is its starting XP. Example: level 3, table [100, 250, 500],
            // score 300 gives SetXP(300-250, 500-250), that is (50, 250).
            List<XpLevelDataBase> list = Services.Get<PlayerManager>().GetLocalPlayer().GetXpLevelData();
            int level = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.level;
            int nextLevelXp = 0;
            int levelXp = 0;
            // A level past the end of the table uses a target of 1 and a start of 0, so the bar
            // gets (score, 1).
            if(level > list.Count)
            {
                nextLevelXp = 1;
            }else
            {
                nextLevelXp = list[level - 1].xp;
                // At level 1 there is no previous entry, so the starting XP stays 0.
                if ((level  - 2)>= 0)
                {
                    levelXp = list[level - 2].xp;
                }
            }
            int nowXp = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.score;
           
            m_view.SetLevel(level);
            m_view.SetXP(nowXp - levelXp , nextLevelXp  - levelXp);
            // The handler ignores its argument, so null simply refreshes the profile image from
            // the local user id.
            OnUpdateFacebookProfileImage(null);
            // This only switches the button into the ready state; a not-ready result leaves the
            // current state alone.
            if (Services.Get<DailyBonusService>().IsReadyToClaim())
                OnSetDailyBonusIsReadyToClaim(true);
            InitRank();

        }

        /// <summary>
        /// The tier widget is hidden until the asynchronous ranked-data request calls
        /// SetRankedData. A missing or empty tier leaves it hidden.
        /// </summary>
        private void InitRank()
        {
            m_view.SetTierActive(false);
            Services.Get<PlayerManager>().GetPlayerRankedData(Services.Get<PlayerManager>().GetLocalPlayer().UserId, SetRankedData);
        }


        private void SetRankedData(GetRankedDataRequest.RankedPlayerItem tempRankedData)
        {
            if(tempRankedData != null && !string.IsNullOrEmpty(tempRankedData.tier))
            {
                m_view.SetTierActive(true);
                int temptier = Services.Get<TournamentService>().GetTierNumByServerFormat(tempRankedData.tier);
                m_view.LoadTierImage(temptier);
                bool isShowHighlight = false;
                // Only tiers 1 to 3 get a highlight image. Example: tier 2 loads and shows the
                // highlight, while tier 5 hides it.
                if (temptier >= 1 && temptier <= 3)
                {
                    m_view.LoadTierHighlightImage(temptier);
                    isShowHighlight = true;
                }
                else
                {
                    isShowHighlight = false;
                }
                m_view.ShowTierHighlightImage(isShowHighlight);
                m_view.SetStarNumber(tempRankedData.won);
            }
        }

        private void UpdateAchievementNotifis()
        {
            // The badge is reset first, so every early return below leaves it at zero.
            m_view.SetAchievementsNotifs(0);

            // Before IsShowAchievement is turned on, a player who has already seen the achievement
            // FTUE gets no badge and no further checks.
            if (!IsShowAchievement && Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementFTUE)
            {
                return;
            }

            AchievementService service = Services.Get<AchievementService>();
         
            if (service == null)
            {
                return;
            }

            if (service.IsAllAchievementsCompleted())
            {
                RiDebug.Log("All Achievements Completed");
                m_view.SetAchievementsNotifs(0);
                return;
            }
            else
            {
                List<string> temp = service.CheckAllAchievementClaimable();
                if (temp.Count > 0)
                {
                    // The first claimable achievement becomes the one the achievement UI focuses
                    // on, and the badge shows how many can be claimed.
                    service.CurrentShowAchievementName = temp[0];
                    m_view.SetAchievementsNotifs(temp.Count);
                    bool tempSkip = false;
                    // If "ach_1" is among the claimable entries, tempSkip suppresses the waiting
                    // UI below.
                    for(int i = 0; i < temp.Count; i++)
                    {
                        if (temp[i] == "ach_1")
                        {
                            tempSkip = true;
                            break;
                        }
                          
                    }      
                    /// 沒有到第一場比賽但是可以領成就獎勵
                    if (!Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementFTUE && !tempSkip)
                    {
                        ///顯示等待動畫
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowAchievementWaitingUI, null);
                        // Resetting the flag lets the next OnSetGarageNotifs call OnGotGiftList
                        // again and repeat this check.
                        IsShowAchievement = false;
                    }                 
                }
                else
                {
                    // When nothing is claimable, the first uncompleted achievement becomes the
                    // focused one.
                    string Achievementname = service.GetFristUnCompletedAchievementName();
                    service.CurrentShowAchievementName = Achievementname;
                    m_view.SetAchievementsNotifs(0);
                }

            }        
        }


        private void ShowAchievementCompleteUi()
        {
            // The popup is shown once per player. The flag is set and reported through SendStats
            // right after loading starts, without waiting for the popup callback.
            if(!Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementCmopleteUI)
            {
                PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
                {
                    // Making it the last sibling draws the popup above the other children of its
                    // parent.
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(499));
                    p_popup.SetBodyText(LocalizationManager.Localize(876));
                    p_popup.SetButtonCount(1);
                });
                Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementCmopleteUI = true;
                Services.Get<PlayerManager>().GetLocalPlayer().SendStats();
            }
        }

        public void UpdateNotifCount()
        {
            int friendRequestCount = Services.Get<FriendsService>().NumOfFriendRequest();
            int privateChatCount = Services.Get<ChatManager>().GetPrivateChatCount();
            // One indicator covers both sources: it is on if either the friend-request count or
            // the private-chat count is above zero.
            m_view.SetFriendNotificationActive(friendRequestCount > 0 || privateChatCount > 0);
            UpdateAchievementNotifis();
        }

        /// <summary>
        /// Adds the unread notifications of the Live_Public channel to the pending friend requests.
        /// </summary>
        private int GetNotifcationCount()
        {
            int chatNotifCount = Services.Get<ChatManager>().GetChannelNotifCount("Live_Public");
            int frNotifCount = Services.Get<FriendsService>().NumOfFriendRequest();
            return chatNotifCount + frNotifCount;
        }

        #region - Events -
        private EventResult OnSetSettingButton(object eventData)
        {
            // The payload must be a boxed bool; any other type, or null, makes the unboxing cast
            // throw.
            bool show = (bool)eventData;
            m_view.SetSettingButtonActive(show);
            return null;
        }

        private EventResult OnPlayerNameChanged(object evtData)
        {
            if (m_view == null)
            {
                return null;
            }
            ChangeNameData data = evtData as ChangeNameData;
            if (data != null)
            {
                m_view.SetUserName(data.userName);
            }
            return null;
        }

        private EventResult OnGetProfile(object evtData)
        {
            UpdateAllValues();
            return null;
        }

        private EventResult OnHudChanged(object evtData)
        {
            // The event carries the new HUD view, or null when it is destroyed. Either way it
            // becomes m_view, and UpdateAllValues returns early on null.
            m_view = (evtData == null) ? null : (ELNONEX.UI.Views.MainHudView)evtData;			
			
            UpdateAllValues();
            return null;
        }

        /// <summary>
        /// Builds the rectangle the FTUE mask cuts out around the back button. Unlike the garage,
        /// shop, achievement and training queries, it sets no bias.
        /// </summary>
        private EventResult OnGetBackButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData data = new FtueMaskController.FtueMaskData();
            data.position = m_view.GetBackButtonBackgroundPosition();
            data.sizeDelta = m_view.GetBackButtonBackgroundSizeDelta();

            return new EventResult(true, data);
        }

        private EventResult OnGetCoinPosition(object eventData)
        {
            return new EventResult(true, m_view.GetCoinsPosition());
        }

        private EventResult OnSetCoin(object eventData)
        {
            // The payload must be a boxed int for this and the other currency setters.
            m_view.SetSoftCurrencyText((int)eventData);
            return null;
        }

        private EventResult OnSetGold(object eventData)
        {
            m_view.SetHardCurrencyText((int)eventData);
            return null;
        }
        private EventResult OnSetPart(object eventData)
        {
            m_view.SetPartCurrencyText((int)eventData);
            return null;
        }
        private EventResult OnForceShowDailyBonus(object eventData)
        {
            // Sets the master flag and applies it at once, so false here overrides later plain
            // show requests.
            IsShowDailyBonus = (bool)eventData;
            m_view.ShowDailyBonus(IsShowDailyBonus);
            return null;
        }

        private EventResult OnShowDailyBonus(object eventData)
        {
            // Example: after a force-show of false, a show event with true still hides the button.
            m_view.ShowDailyBonus(IsShowDailyBonus && (bool)eventData);
            return null;
        }

        private EventResult OnHideNavButtons(object eventData)
        {
            m_view.HideNav();
            return null;
        }

        private EventResult OnSetDailyBonusIsClaiming(object eventData)
        {
            m_view.SetDailyBonusIsClaiming();
            return null;
        }

        private EventResult OnSetDailyBonusIsReadyToClaim(object eventData)
        {
            m_view.SetDailyBonusIsReadyToClaim();
            return null;
        }

        private EventResult OnSetDailyBonusTime(object eventData)
        {
            DailyBonusService.DailyBonusData data = (DailyBonusService.DailyBonusData)eventData;
            m_view.SetDailyBonusTime(data.passedSeconds, data.perClaimSeconds);
            return null;
        }

        private EventResult OnShowTopBar(object eventData)
        {
            m_view.ShowTopBar((bool)eventData);
            return null;
        }

        private EventResult OnShowBackButton(object eventData)
        {
            bool show = (bool)eventData;
            m_view.ShowBack(show);
            // The back button and the user profile swap places; they are never shown together by
            // this handler.
            m_view.ShowUserProfile(!show);
            return null;
        }

        private EventResult OnUpdateFacebookProfileImage(object eventData)
        {
            LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();
            m_view.SetProfileImage(player.UserId);
            return null;
        }

        private EventResult OnGetGarageButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData data = new FtueMaskController.FtueMaskData();
            data.position = m_view.GetGarageButtonBackgroundPosition();
            data.sizeDelta = m_view.GetGarageButtonBackgroundSizeDelta();
            data.bias = m_view.GetGarageButtonBckgroundBias();
            return new EventResult(true, data);
        }

        private EventResult OnGetShopButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData data = new FtueMaskController.FtueMaskData();
            data.position = m_view.GetShopButtonBackgroundPosition();
            data.sizeDelta = m_view.GetShopButtonBackgroundSizeDelta();
            data.bias = m_view.GetShopButtonBckgroundBias();
            return new EventResult(true, data);
        }

        private EventResult OnGetAchievementButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData data = new FtueMaskController.FtueMaskData();
            data.position = m_view.GetAchievementButtonBackgroundPosition();
            data.sizeDelta = m_view.GetAchievementButtonBackgroundSizeDelta();
            data.bias = m_view.GetAchievementButtonBckgroundBias();
            return new EventResult(true, data);
        }

        private EventResult OnGetTrainingButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData data = new FtueMaskController.FtueMaskData();
            data.position = m_view.GetTrainingButtonBackgroundPosition();
            data.sizeDelta = m_view.GetTrainingButtonBackgroundSizeDelta();
            data.bias = m_view.GetTrainingButtonBckgroundBias();
            return new EventResult(true, data);
        }


        private EventResult OnSetCarImage(object evtData)
        {
            UpdateAllValues();
            return null;
        }

        private EventResult OnSetGarageNotifs(object eventData)
        {
            // Calling OnGotGiftList directly lets the first-time achievement check run even after
            // the gift-list event has been unsubscribed.
            m_view.SetGarageNotifs((int)eventData);
            //此event會在每次進入主畫面時觸發 確保只有玩家第一次玩完一場時會顯示成就訊息 否則會跳過此檢查
            if (!IsShowAchievement)
            {
                OnGotGiftList(null);
            }          // Show UI for the first time claim able
            return null;
        }

        private EventResult OnShowBottomTabs(object eventData)
        {
            m_view.ShowBottomBar((bool)eventData);
            return null;
        }

        private EventResult OnGetBackButtonSize(object eventData)
        {
            return new EventResult(true, m_view.GetBackButtonBackgroundSizeDelta());
        }


        private EventResult OnGotAchevementsRewardSuccess(object evtResult)
        {
            UpdateAchievementNotifis();
            return null;
        }

        private EventResult OnUpdateAchievements(object evtResult)
        {
            UpdateAchievementNotifis();
            return null;
        }

        private EventResult OnGotGiftList(object eventData)
        {
            // The first call turns the flag on, refreshes the badges and stops listening, so later
            // gift lists don't repeat this.
            if (!IsShowAchievement)
            {
                IsShowAchievement = true;
                UpdateAchievementNotifis();
                StopListeningForEvent(EGameEvents.Network_GotGiftList);
            }
            return null;
        }

        private EventResult OnSetTitle(object eventData)
        {
            int textId = (int)eventData;
            // An id of 0 means no title. Show passes 0 to clear it.
            if (textId != 0)
            {
                m_view.SetTitle(LocalizationManager.Localize(textId));
            }
            else
            {
                m_view.SetTitle(string.Empty);
            }

            return null;
        }

        private EventResult OnShowTopBarButtons(object eventData)
        {
            m_view.ShowTopBarButtons((bool)eventData);
            return null;
        }

        private EventResult OnChatNotifUpdate(object eventData)
        {
            UpdateNotifCount();
            return null;
        }

        private EventResult OnGotRecievedFriendRequests(object eventData)
        {
            UpdateNotifCount();
            return null;
        }

        private EventResult OnGotPendingFriendRequests(object eventData)
        {
            UpdateNotifCount();
            return null;
        }

        private EventResult OnGetSoftCurrencyPosition(object eventData)
        {
            return new EventResult(true, m_view.GetSoftCurrencyPosition());
        }

        private EventResult OnGetHardCurrencyPosition(object eventData)
        {
            return new EventResult(true, m_view.GetHardCurrencyPosition());
        }

        private EventResult OnGetPartCurrencyPosition(object eventData)
        {
            return new EventResult(true, m_view.GetPartCurrencyPosition());
        }

        private EventResult AnimAmountStart(object eventData)
        {
            // The payload is passed on unchanged; the view interprets it.
            m_view.AnimAmountStart(eventData);
            return null;
        }

        private EventResult OnMiniChatButtonClicked(object eventData)
        {
            if (m_chatService != null)
            {
                // Switches channel, then updates the label and button image to match the new
                // channel.
                m_chatService.SwitchChannel();
                UpdateMiniChatText();
            }
            return null;
        }

        #endregion

        private void UpdateMiniChatText()
        {
            if (m_chatService != null)
            {
                // Live_Public gets one label and button image, and every other channel gets the
                // alternate pair. The view's chat event is always set to the current channel name.
                if (m_chatService.CurrentChannel == "Live_Public")
                {
                    m_view.SetMiniChatText(LocalizationManager.Localize(247));
                    
                    m_view.SetMiniChatButtonImage(true);
                }
                else
                {
                    m_view.SetMiniChatText(LocalizationManager.Localize(711));
                    m_view.SetMiniChatButtonImage(false);
                }
                m_view.SetMiniChatEvent(m_chatService.CurrentChannel);
            }
        }

        private EventResult OnPodiumRotateStart(object eventData)
        {
            // Hides the HUD through Show(false), which also stops the VFX timer, when the chest
            // podium starts rotating.
            Show(false);
            return null;
        }
    }

}
