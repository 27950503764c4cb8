/*
 * Drives the lobby screen. The constructor loads the LobbyView prefab asynchronously and
 * subscribes handlers for lobby clicks, FTUE queries and announcement events. Initialize runs only
 * after the loaded view has finished preloading. Several click handlers stop early when
 * CreateMatchService reports the player-in-match popup; otherwise they raise further game events
 * (career select, matchmaking, leaderboard, lobby task change) instead of opening screens
 * themselves. Update keeps a 0–1 ping-pong timer and periodically re-requests announcements once
 * FTUE is done. Completing practice mode chains an achievement request, its network reply and a
 * delayed gacha reward popup.
 */
using System;
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Networking.Realtime;
using ELNONEX.RB.Data;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using ELNONEX.Service;
using ELNONEX.UI;
using ELNONEX.UI.Views;

namespace ELNONEX.Tasks
{
    /// <summary>
    /// Lobby UI任務類
    /// </summary>
    public class LobbyUITask : Task
    {
        // Prefabs
        public const string UI_PREFAB_PATH = "converted/LobbyUI.prefab";

        // View
        private LobbyView m_view;
        private RiLinearTweener m_tweener;
        /// <summary>
        /// Together with m_timer this forms a ping-pong value: while true, Update counts m_timer
        /// down from 1 to 0, then the flag flips and m_timer climbs back to 1, so m_timer stays
        /// within [0, 1].
        /// </summary>
        private bool m_lightFadeOut = true;
        private float m_timer = 1;
        /// <summary>
        /// Seconds of Time.time that must pass since PopupManager's last automatic announcement
        /// check before Update sends another; with 900 that is at most one request every 15
        /// minutes.
        /// </summary>
        public static float ANNOUNCEMENT_TIMER = 900;

        /// <summary>
        /// Removed from TimerManager and cleared in Show(false), so a hidden lobby leaves no
        /// pending countdown callback.
        /// </summary>
        private Timer m_countdownTimer;

        /// <summary>
        /// Lobby UI任務類建構子
        /// </summary>
        public LobbyUITask()
        {
            // Loading is asynchronous, so m_view stays null until this callback runs; Initialize,
            // Show and OnEmptyAnnouncementData check for null for that reason.
            Services.Get<ResourceManager>().LoadUIFromBundle<LobbyView>(UI_PREFAB_PATH, MainUiManager.Instance.UiCanvas, null, (result) =>
            {
                m_view = result;
                // Initialize is passed as the preload completion callback, so tournament and
                // announcement state are applied only once the view content is ready.
                m_view.Preload(Initialize);
            }, "ui_lobby");

            // 偵聽事件
            ListenForEvent(EGameEvents.FTUE_GET_LOBBY_GRIDSIZE, OnGetLobbyGridSize);
            ListenForEvent(EGameEvents.UI_Lobby_CareerModeClicked, OnCareerModeClick);
            ListenForEvent(EGameEvents.UI_Lobby_CreateMatchClicked, OnCreateMatchClicked, true);
            ListenForEvent(EGameEvents.UI_Lobby_LeaderboardsClicked, OnLeaderboardsClick);
            ListenForEvent(EGameEvents.UI_Lobby_JoinRoomClicked, OnJoinRoomClicked);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_CAREER_BUTTON, OnGetCareerButtonMaskData);
            ListenForEvent(EGameEvents.UI_Lobby_OnPlayTournamentUnlockAnimation, OnPlayTournamentUnlockAnimation, true);
            ListenForEvent(EGameEvents.UI_Lobby_OnPracticeModeComplete, OnPracticeModeComplete);
            ListenForEvent(EGameEvents.UI_Lobby_AnnouncementClicked, OnAnnouncementClicked);
            ListenForEvent(EGameEvents.Network_EmptyAnnouncementData, OnEmptyAnnouncementData);
            ListenForEvent(EGameEvents.UI_Lobby_PlayClicked, OnLobbyPlayClick);
            ListenForEvent(EGameEvents.ChestAnimation_PodiumRotateStart, OnPodiumRotateStart);
            ListenForEvent(EGameEvents.UI_Lobby_CalendarClicked, OnCalendarClicked);
            ListenForEvent(EGameEvents.UI_Lobby_ShowCursor, OnShowCursor);
        }

        /// <summary>
        /// 初始化UI
        /// </summary>
        private void Initialize()
        {
            // Guards the case where the view failed to load or was already gone when preload
            // completed.
            if (null == m_view)
            {
                return;
            }

            InitializeTournament();

            // With no announcement data fetched yet the button is hidden; OnEmptyAnnouncementData
            // later updates it from the network result.
            if(PopupManager.Instance.AnnouncementData != null)
            {
                // 公告按鈕處理
                m_view.ShowAnnouncementButton(!PopupManager.Instance.AnnouncementData.IsEmptyAnnouncementData());
            }
            else
            {
                m_view.ShowAnnouncementButton(false);
            }
        }

        /// <summary>
        /// Sets the local tournament-unlocked flag only when no level reward is pending, the
        /// tournament service reports it unlocked and the flag is not set yet; the view is
        /// refreshed in every case. Example: a player whose level-up reward is still to be shown
        /// keeps the flag false until a later call.
        /// </summary>
        private void InitializeTournament()
        { 
            // 本地解鎖錦標賽狀態
            if (!Services.Get<PlayerManager>().GetLocalPlayer().IsShowLevelReward() && !Services.Get<TournamentService>().IsLockTournment() && !Services.Get<PlayerManager>().GetLocalPlayer().TournamentUnlock)
            {
                Services.Get<PlayerManager>().GetLocalPlayer().SetTournamentUnlolock();
            }

            m_view.SetTournamentUnlock();
        }

        /// <summary>
        /// 摧毀任務
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            if (m_tweener != null)
            {
                m_tweener.Stop();
            }

            if (null != m_view)
            {
                m_view.Destroy();
            }
        }

        /// <summary>
        /// 暫停
        /// </summary>
        public override void Pause()
        {
            // Pausing only hides through Visible; the view, listeners and timers stay alive, so
            // Resume can show the lobby again without reloading.
            Visible = false;
        }

        /// <summary>
        /// 取消暫停 (恢復)
        /// </summary>
        public override void Resume()
        {
            Visible = true;
            // Also re-shows the 3D UI, which MiniGameSelectUiTask hides when it opens.
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SET_3DUI_VISIBLE, true);
        }

        /// <summary>
        /// 顯示UI
        /// </summary>
        /// <param name="show"></param>
        public override void Show(bool show)
        {
            if (null == m_view)
            {
                return;
            }

            if (show)
            {
                //開啟lobby UI之前發送事件設定UI互動狀態
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_SET_UI_INTERACTABLE, false);
                // UI interaction is switched off before TransitionIn starts; MiniGameSelectUiTask
                // sends the same event with true when it opens.
                m_view.TransitionIn();
                MainUiManager.Instance.ShowMainBg(false);
            }
            else
            {
                if (m_countdownTimer != null)
                {
                    Services.Get<TimerManager>().Remove(m_countdownTimer);
                    m_countdownTimer = null;
                }

                m_view.TransitionOut();
            }
        }

        /// <summary>
        /// 進行內部計算與更新數值
        /// </summary>
        /// <param name="deltaTime"></param>
        public override void Update(float deltaTime)
        {
            // Example at 60 fps (deltaTime about 0.0167): starting from 1, m_timer reaches 0 after
            // about 60 frames, is clamped to 0, then climbs back to 1 over the next 60 frames.
            if (m_lightFadeOut)
            {
                m_timer -= deltaTime;
                if (m_timer <= 0)
                {
                    m_timer = 0;
                    m_lightFadeOut = false;
                }
            }
            else
            {
                m_timer += deltaTime;
                if (m_timer >= 1)
                {
                    m_timer = 1;
                    m_lightFadeOut = true;
                }
            }


            // The last-check timestamp lives on the PopupManager singleton, so the interval
            // carries over when this task is recreated.
            if (Time.time - PopupManager.Instance.LastAutoCheckAnnouncementTime >= ANNOUNCEMENT_TIMER) //自動檢查公告
            {
                // 避免必要的 announcement data 造成 ftue 流程被蓋過
                if (Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.IsFinishedFTUE()
                    && Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementFTUE)
                {
                    // 更新公告開關狀態
                    HTTPRequests.AnnouncementRequest.Send(true);
                    // The timestamp advances only when a request is actually sent, so while FTUE
                    // is unfinished the interval stays expired and the FTUE condition is rechecked
                    // every frame until it passes.
                    PopupManager.Instance.LastAutoCheckAnnouncementTime = Time.time;
                }
            }
        }

        #region Event Counsumers

        // 詢問視圖網格尺寸
        ELNONEX.Event.EventResult OnGetLobbyGridSize(object evtData)
        {
            // Answers the FTUE query synchronously: the view's grid size is returned as the event
            // response.
            return new EventResult(true, m_view.GetGridSize());
        }

        ELNONEX.Event.EventResult OnCareerModeClick(object evtData)
        {
            // When the in-match popup applies, the click is dropped with no sound and no mode
            // change.
            if (Services.Get<CreateMatchService>().IsPopupPlayerInMatch())
            {
                return null;
            }

            // 播放Sound Effect
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_UI_2, false, false, 0, 0.5f);

            // Career data is reset and the game mode set to Normal before the select UI is
            // requested, so that screen starts from fresh state.
            Services.Get<CareerModeService>().ResetCareerData();
            Services.Get<NetworkDataManager>().GameMode = GameMode.Normal;
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SHOW_CAREERMODE_SELECT_UI);
            return null;
        }

        ELNONEX.Event.EventResult OnCreateMatchClicked(object evtData)
        {
            // Gold is checked before the in-match popup check, so a player short of gold sees a
            // gold dialog even if the popup would also apply. Example: cost 100 and 60 gold gives
            // the three-button host dialog to the match owner and the generic "hard_currency"
            // dialog to anyone else.
            int cost = Services.Get<CreateMatchService>().GetCost();
            if (Services.Get<PlayerManager>().GetLocalPlayer().Gold < cost)
            {
                // 開房消耗不足, 檢查是否為 host
                if (Services.Get<CreateMatchService>().IsMatchOwner())
                {
                    ShowHostNotEnoughGoldDialog();
                }
                else
                {
                    PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(cost, "hard_currency");
                }
                return null;
            }

            if (Services.Get<CreateMatchService>().IsPopupPlayerInMatch())
            {
                return null;
            }
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SHOW_MATCHMAKING_UI, NetworkDataManager.MatchMakingType.PRIVATE);
            return null;
        }

        ELNONEX.Event.EventResult OnLeaderboardsClick(object evtData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_SHOW_LEADERBOARD_UI);
            return null;
        }

        ELNONEX.Event.EventResult OnJoinRoomClicked(object evtData)
        {
            // A player who has not changed their name gets the name editor instead; its callback
            // is empty, so the join is not resumed after editing.
            if (!Services.Get<PlayerManager>().GetLocalPlayer().HadNameChanged())
            {
                PopupManager.Instance.LoadFromResThenShowWindowAsync<EditPlayerNameUI>("Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab", (p_popup) => { }, "ui_editplayername", true, true, false, false);
                return null;
            }

            if (Services.Get<CreateMatchService>().IsPopupPlayerInMatch())
            {
                return null;
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_CHANGE_LOBBY_TASK, LobbyState.ETask.JOINMATCH);
            return null;
        }

        ELNONEX.Event.EventResult OnAnnouncementClicked(object evtData)
        {
            PopupManager.ShowAnnouncementUIWhenEnterGame = false;
            PopupManager.Instance.ShowAnnouncement();
            return null;
        }

        ELNONEX.Event.EventResult OnEmptyAnnouncementData(object evtData)
        {
            if(null != m_view)
            {
                // evtData must be a boxed bool telling whether the data is empty: true hides the
                // button, false shows it; any other payload type throws at the cast.
                m_view.ShowAnnouncementButton(!(bool)evtData);
            }
            return null;
        }

        /// <summary>
        /// Timer callback; it does nothing while the lobby is hidden, so the tournament service is
        /// asked to check active events only while the lobby is visible.
        /// </summary>
        void CheckEventEndTime(Timer timer)
        {
            if (this == null)
            {
                return;
            }

            if (!Visible)
            {
                return;
            }

            Services.Get<TournamentService>().CheckActveEvent();
        }

        void ShowHostNotEnoughGoldDialog()
        {
            // The right button opens the currency purchase UI only when a network connection is
            // available, otherwise a second dialog is shown; the left button asks for confirmation
            // and then quits the created match; the center button gets only its text here.
            PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
            {
                // SetAsLastSibling moves the popup to the end of its parent's children, so it
                // renders above them.
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(89));
                p_popup.SetBodyText(LocalizationManager.Localize(911));
                p_popup.SetButtonCount(3);

                p_popup.SetLeftButtonText(LocalizationManager.Localize(913));
                p_popup.SetRightButtonText(LocalizationManager.Localize(912));
                p_popup.SetCenterButtonText(LocalizationManager.Localize(707));

                p_popup.SetRightButtonCallback(() =>
                {
                    // 顯示 not enough gold -> 觸發購買升級
                    if (Tools.Network.CheckNetwork())
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_SHOW_CURRENCY_BUY_UI);
                    }
                    else
                    {
                        PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popupNetwork)
                        {
                            p_popupNetwork.transform.SetAsLastSibling();
                            p_popupNetwork.SetTitleText(LocalizationManager.Localize(110));
                            p_popupNetwork.SetBodyText(LocalizationManager.Localize(111));
                            p_popupNetwork.SetRightButtonText(LocalizationManager.Localize(13));
                        }, false);
                    }
                });

                p_popup.SetLeftButtonCallback(() =>
                {
                    Services.Get<CreateMatchService>().ShowConfirmLeaveDialog(() => 
                    {
                        Services.Get<CreateMatchService>().Quit();
                    });
                });
            }, false);
        }

        /// <summary>
        /// Returns true only when the selected car unit id appears in some owner_data entry of the
        /// current garage data. Null player or garage data shows the popup with no callback,
        /// leaving only the requirement button; an unowned car passes the caller's callback, which
        /// adds the select-first-owned-car option. Example: selected id 7 and a car whose
        /// owner_data ids are 3 and 7 returns true at the second inner step.
        /// </summary>
        bool CheckValidCarSelected(System.Action setDefaultCallback)
        {
            var playerData = Services.Get<PlayerManager>().GetLocalPlayer();
            var garageService = Services.Get<GarageService>();
            if (playerData== null)
            {
                ShowInvalidCarPopup(null);
                return false;
            }

            int selectedCarId = playerData.GetSelectedCarUnitId();

            // check owned
            var currCarArrayData = garageService.CurrentGarageData;
            if (currCarArrayData == null)
            {
				ShowInvalidCarPopup(null);
				return false;
            }

            SingleCarDataRoot[] carDataArray = currCarArrayData.GetSortCarData();
            SingleCarDataRoot singleCarData = null;
            for (int i = 0; i < carDataArray.Length; ++i)
            {
                singleCarData = carDataArray[i];
                // Cars with no owner entries cannot match the selected id and are skipped.
                if (singleCarData == null || singleCarData.owner_data == null || singleCarData.owner_data.Length == 0)
                {
                    continue;
                }

                for (int j = 0; j < singleCarData.owner_data.Length; ++j)
                {
                    if (singleCarData.owner_data[j].unitId == selectedCarId)
                    {
                        return true;
                    }
                }
            }

			ShowInvalidCarPopup(setDefaultCallback);
			return false;
        }

        void ShowInvalidCarPopup(System.Action setDefaultCallback)
        {
            PopupManager.Instance.LoadDialoguePopup(delegate (DialoguePopup p_popup)
            {
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(997));
                p_popup.SetBodyText(LocalizationManager.Localize(998));

                // A null callback gives a one-button dialog that only opens the requirement UI;
                // with a callback a second button selects a default car.
                if (setDefaultCallback == null)
                {
                    p_popup.SetButtonCount(1);
                    p_popup.SetRightButtonText(LocalizationManager.Localize(771));
                    p_popup.SetRightButtonCallback(() =>
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_SHOW_REQUIREMENT_UI);
                    });
                }
                else
                {
                    p_popup.SetButtonCount(2);
                    p_popup.SetLeftButtonText(LocalizationManager.Localize(999));
                    p_popup.SetLeftButtonCallback(() =>
                    {
                        // The first owned car is selected before the caller's callback runs, so
                        // the callback already sees the new selection.
                        Services.Get<GarageService>().SelectFirstOwnedCar();
                        setDefaultCallback();
                    });

                    p_popup.SetRightButtonText(LocalizationManager.Localize(771));
                    p_popup.SetRightButtonCallback(() =>
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.UI_SHOW_REQUIREMENT_UI);
                    });
                }
            }, false);
        }

        ELNONEX.Event.EventResult OnGetCareerButtonMaskData(object eventData)
        {
            var ret = new FtueMaskController.FtueMaskData();
            // The mask position and size come from the view's practice-now button.
            ret.position = m_view.GetPracticeNowButtonPosition();
            ret.sizeDelta = m_view.GetPracticeNowButtonSizeDelta();
            return new ELNONEX.Event.EventResult(true, ret);
        }

        ELNONEX.Event.EventResult OnPracticeModeComplete(object eventData)
        {
            // The listener is registered before the request is sent, so the reply cannot arrive
            // unhandled; the mask update with true here pairs with the false sent in
            // OnUnlockedAchievement.
            ListenForEvent(EGameEvents.Network_UnlockedAchievement, OnUnlockedAchievement);
            HTTPRequests.AchievementUnlockRequest.Send(new System.Collections.Generic.List<string> { "ach_1" });
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_MaskControlUpdate, true);
            return null;
        }

        /// <summary>
        /// Unsubscribes only once reward data for "ach_1" exists, so replies that arrive earlier
        /// leave the handler listening. A gacha reward with a table name and a positive count goes
        /// to OnPracticeUnlock and skips the mask update; every other path sends
        /// FTUE_MaskControlUpdate false.
        /// </summary>
        ELNONEX.Event.EventResult OnUnlockedAchievement(object eventData)
        {
            // 取出解鎖的 rewards 確認是否為重抽卡
            var achievementDataRoot = Services.Get<AchievementService>().GetAchievementRewardData();
            var achievementData = achievementDataRoot.GetAchievementReward("ach_1");
            if (achievementData != null)
            {
                StopListeningForEvent(EGameEvents.Network_UnlockedAchievement);

                if (achievementData.rewards != null)
                {
                    if (achievementData.rewards.gacha_rolls != null
                        && !string.IsNullOrEmpty(achievementData.rewards.gacha_rolls.table)
                        && achievementData.rewards.gacha_rolls.count > 0)
                    {
                        // 顯示抽獎物件後再顯示結算UI
                        OnPracticeUnlock();
                        return null;
                    }
                    else
                    {
                        // 更新profile
                        HTTPRequests.GetProfile.Send();
                    }
                }
            }

            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_MaskControlUpdate, false);
            return null;
        }

        /// <summary>
        /// Disables UI input, disconnects and reconnects the relay service, then waits 2 seconds
        /// before ShowCompletePractivePopup turns input back on.
        /// </summary>
        void OnPracticeUnlock()
        {
            // 關閉 event system
            MainUiManager.Instance.DeactiveEventSystem();

            // 中斷並重新建立 relay 連線
            Services.Get<RTAService>().Disconnect(false);
            Services.Get<RTAService>().Reconnect();

            // 延遲2秒顯示
            Services.Get<TimerManager>().Schedule(2, ShowCompletePractivePopup);
        }

        void ShowCompletePractivePopup(Timer timer)
        {
            Services.Get<CountlyService>().SendFtue(28);

            // Re-enables the event system that OnPracticeUnlock turned off.
            MainUiManager.Instance.ActiveEventSystem();

            // The reward UI gets an empty inventory of type GACHA; its callback re-reads the
            // "ach_1" reward and requests a gacha for that reward's table level, relying on the
            // gacha_rolls that OnUnlockedAchievement already checked.
            var gachaData = new GameInventoryServices.InventoryDataRoot();
            gachaData.InventoryType = GameInventoryServices.InventoryTypeEnum.GACHA;
            PopupManager.Instance.ShowRewardUIWithType(gachaData, () =>
            {
                var achievementDataRoot = Services.Get<AchievementService>().GetAchievementRewardData();
                var achievementData = achievementDataRoot.GetAchievementReward("ach_1");

                // 切換到抽獎UI
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_SHOW_GACHA_SELECT_UI);

                // 送抽獎
                HTTPRequests.Gacha.Send(Services.Get<AchievementService>().GetGachaLevelbyName(achievementData.rewards.gacha_rolls.table));
            });
        }

        ELNONEX.Event.EventResult OnPlayTournamentUnlockAnimation(object eventData)
        {
            m_view.OnTournamentUnlockAnimationPlay();

            return null;
        }

        ELNONEX.Event.EventResult OnLobbyPlayClick(object data)
        {
            // Analytics are sent before the in-match check, so every play click is counted even
            // when it is then blocked.
            Services.Get<CountlyService>().SendQuickPlay();

            if (Services.Get<CreateMatchService>().IsPopupPlayerInMatch())
            {
                return null;
            }
            Services.Get<EventManager>().SendEvent(
                EGameEvents.UI_CHANGE_LOBBY_TASK, LobbyState.ETask.PLAY_GAME_UI);

            return null;
        }

        ELNONEX.Event.EventResult OnPodiumRotateStart(object eventData)
        {
            // Hides the lobby when the podium starts rotating; MainRankTask hides its bar on the
            // same event.
            Show(false);

            return null;
        }

        ELNONEX.Event.EventResult OnCalendarClicked(object eventData)
        {
            MainUiManager.Instance.ShowCalendarUI();
            return null;
        }

        ELNONEX.Event.EventResult OnShowCursor(object eventData)
        {
            // A null payload is ignored; any other payload must be a boxed bool or the cast
            // throws.
            if(eventData != null)
            {
                m_view.ShowCursor((bool)eventData);
            }

            return null;
        }
        #endregion
    }
}
