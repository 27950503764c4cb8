/*
 * Drives the lobby's chest area: the countdown chest slots, the win chest, the unlock dialog and
 * the FTUE mask data for the chest button. Chest data arrives through events and is drawn into the
 * view. Opening, unlocking and instant unlocking are requested from ChestService, and every such
 * request is refused with a warning popup while matchmaking is running. The task tracks one
 * unlocking countdown chest (index and data) and the win chest. Update reads this shared state
 * every frame to refresh timers. The event handlers set or clear it, so those writes decide what
 * Update ticks.
 */
using ELNONEX.Chest;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.StateManagement;
using System;
using ELNONEX.UI.Views;
using UnityEngine;
using UnityEngine.UI;

namespace ELNONEX.UI.Tasks
{
    public class LobbyChestTask : Task
    {
        public const string UI_PREFAB_PATH = "converted/LobbyChestUI.prefab";

        LobbyChestView  m_view;

        CountdownChestDataRoot m_countdownChestDataRoot;
        WinChestData m_winChestData;

        int m_unlockingChestId = -1;
        CountdownChestData m_unlockingChestData = null;

        /// <summary>
        /// Only the matchmaking-started event sets this false, and only the matchmaking-canceled
        /// event sets it back to true.
        /// </summary>
        bool m_isCanOpenChest = true;

        public LobbyChestTask()
        {
            // The view is fetched once here; Destroy later destroys its GameObject.
            m_view = MainUiManager.Instance.GetView<LobbyChestView>(UI_PREFAB_PATH);

            ListenForEvent(EGameEvents.ChestAnimation_PodiumRotateStart, OnPodiumRotateStart);

            ListenForEvent(EGameEvents.UI_LobbyChest_UpdateCountdownChest, OnUpdateCountdownChest);
            ListenForEvent(EGameEvents.UI_LobbyChest_ClaimChest, OnClaimChest);
            ListenForEvent(EGameEvents.UI_LobbyChest_UnlockChest, OnUnlockChest);
            ListenForEvent(EGameEvents.UI_LobbyChest_InstantUnlockChest, OnInstantUnlockChest);

            ListenForEvent(EGameEvents.UI_LobbyChest_UpdateWinChest, OnUpdateWinChest);
            ListenForEvent(EGameEvents.UI_LobbyChest_ClaimWinChest, OnClaimWinChest);
            ListenForEvent(EGameEvents.UI_LobbyChest_ClickWinChest, OnClickWinChest);

            ListenForEvent(EGameEvents.UI_UnlockChestUI_OnUnlockChestButtonClick, OnUnlockChestButtonClick);
            ListenForEvent(EGameEvents.UI_UnlockChestUI_OnInstantUnlockChestButtonClick, OnInstantUnlockChestButtonClick);

            ListenForEvent(EGameEvents.RTA_MatchMaking_Started, OnMatchMakingStarted);
            ListenForEvent(EGameEvents.RTA_MatchMaking_Canceled, OnMatchMakingCanceled);

            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_CHEST_BUTTON, OnGetChestButtonMaskData, true);


        }

        public override void Destroy()
        {
            base.Destroy();

            // m_view is nulled after destruction so the null check in Show turns later Pause or
            // Resume calls into no-ops.
            if (null != m_view)
            {
                GameObject.Destroy(m_view.gameObject);
                m_view = null;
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

        public override void Show(bool show)
        {
            if (null == m_view)
                return;

            if (show)
            {
                MainUiManager.Instance.ShowUI(m_view.transform);
                // Each time the area is shown, ChestService is asked to refresh chest state.
                Services.Get<ChestService>().UpdateChestState();

            }
            else
            {
                MainUiManager.Instance.HideUI(m_view.transform);
            }
        }

        public override void Update(float deltaTime)
        {
            // The unlocking chest's timer and instant-unlock cost are redrawn every frame. Once
            // the time reaches zero, tracking stops and a state refresh is requested. That refresh
            // redraws the slot, and GetChestState then reports it as Open.
            if (m_unlockingChestData != null)
            {
                SetRemainingTime(m_unlockingChestData.GetRemainingTime());
                
                if (m_unlockingChestData.GetRemainingTime() <= 0)
                {
                    m_unlockingChestData = null;
                    Services.Get<ChestService>().UpdateChestState();
                }
            }

            if (m_winChestData != null && m_winChestData.state == "locked")
            {
                long remainingTime = m_winChestData.GetRemainingTime();

                m_view.GetLobbyWinChestSlotView().SetCountdownText(Services.Get<ChestService>().GetCountdownText(remainingTime));

                // The win chest's cooldown ends locally: its win count is reset and its state set
                // back to "unlocking", then the slot is redrawn from that changed data.
                if (remainingTime <= 0)
                {
                    m_winChestData.curWin = 0;
                    m_winChestData.state = "unlocking";

                    OnUpdateWinChest(m_winChestData);
                }
            }
        }

        private void SetRemainingTime(long time)
        {
            // Works on the slot whose index was recorded by UpdateChestSlot; the instant cost is
            // recomputed from the same remaining time.
            LobbyChestSlotView lobbyChestSlotView = m_view.GetLobbyChestSlotView(m_unlockingChestId);

            lobbyChestSlotView.SetRemainTime(Services.Get<ChestService>().GetCountdownText(time));
            lobbyChestSlotView.SetInstantUnlockCostText(Services.Get<ChestService>().GetInstantOpenCost(time).ToString());
        }

        private EventResult OnMatchMakingStarted(object data)
        {
            m_isCanOpenChest = false;
            return null;
        }

        private EventResult OnMatchMakingCanceled(object data)
        {
            m_isCanOpenChest = true;
            return null;
        }

        private void ShowCantOpenChestPopup()
        {
            PopupManager.Instance.LoadDialoguePopup( delegate(DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();

                    p_popup.SetTitleText(LocalizationManager.Localize("str_warning"));
                    p_popup.SetBodyText(LocalizationManager.Localize("str_ui_chest_cant_open_message"));

                    p_popup.SetButtonCount(1);
                }, false);

        }

        private void UpdateChestSlot(int index, CountdownChestData chestData)
        {
            LobbyChestSlotView slotView = m_view.GetLobbyChestSlotView(index);
            slotView.SetChestId(index);

            // For example, state "unlocking" with 120 seconds left maps to Unlocking, "unlocking"
            // with 0 maps to Open, and any string other than "unlocking" or "locked" maps to
            // Empty.
            ChestState state = GetChestState(chestData.state, chestData.GetRemainingTime());

            slotView.SetChestState(state);
            slotView.SetInstantUnlockCostType(Services.Get<ChestService>().GetInstantOpenCurrencyType());
            slotView.SetInstantUnlockCostText(Services.Get<ChestService>().GetInstantOpenCost(chestData.GetRemainingTime()).ToString());
			slotView.SetTakeTimeText(Services.Get<ChestService>().GetChestCountdownText(chestData.sku));

            if (state != ChestState.Empty)
            {
                Services.Get<ResourceManager>().LoadSprite(Services.Get<ChestService>().GetChestImageName(chestData.sku), "ChestAtlas", slotView.SetChestImage, "ui_lobby");
            }

            // Only an Unlocking slot writes the tracked chest; the fields are never cleared here.
            // If several slots are unlocking, the highest index wins because the loop runs upward.
            if (state == ChestState.Unlocking)
            {
                m_unlockingChestId = index;
                m_unlockingChestData = chestData;
            }
        }

        private ChestState GetChestState(string state, long remainingTime)
        {
            ChestState chestState;

            if (state == "unlocking")
            {
                if (remainingTime <= 0)
                {
                    chestState = ChestState.Open;
                }
                else
                {
                    chestState = ChestState.Unlocking;
                }
            }
            else if (state == "locked")
            {
                chestState = ChestState.Locked;
            }
            else
            {
                chestState = ChestState.Empty;
            }

            return chestState;
        }

        private EventResult OnUpdateCountdownChest(object eventData)
        {
            CountdownChestDataRoot countdownChestDataRoot = (CountdownChestDataRoot)eventData;

            // Updates are ignored until the FTUE has reached the freebie chest step, so slots stay
            // untouched before that.
            if (countdownChestDataRoot == null || FtueStatus.GetProgress() < FtueStatus.Step.Flag_Get_Freebie_Chest)
                return null;

            m_countdownChestDataRoot = countdownChestDataRoot;

            for (int i = 0; i < m_countdownChestDataRoot.size; ++i)
            {
                // size can exceed the array. For example, size 4 with 3 chests skips index 3, and
                // null entries are skipped too.
                if (i >= m_countdownChestDataRoot.Chests.Length || m_countdownChestDataRoot.Chests[i] == null)
                    continue;

                UpdateChestSlot(i, m_countdownChestDataRoot.Chests[i]);
            }

            // The new chest's slot plays its animation, and its timestamp is stored on the player.
            int newChestIndex = m_countdownChestDataRoot.GetNewChestIndex();
            if (newChestIndex != -1)
            {
                m_view.GetLobbyChestSlotView(newChestIndex).PlayAnimation();

                Services.Get<PlayerManager>().GetLocalPlayer().LatestChestTimestamp = m_countdownChestDataRoot.GetNewChestData().timestamp;
            }
            return null;
        }

        private EventResult OnClaimChest(object eventData)
        {
            if (m_isCanOpenChest)
            {
                int index = (int)eventData;
                Services.Get<ChestService>().OpenChest(index);
            }
            else
            {
                ShowCantOpenChestPopup();
            }

            // The unlocking chest is cleared even when the claim is refused during matchmaking.
            m_unlockingChestId = -1;            
            m_unlockingChestData = null;

            return null;
        }

        private EventResult OnUnlockChest(object eventData)
        {
            if (m_isCanOpenChest)
            {
                m_view.transform.SetAsLastSibling();

                UnlockChestTask unlockChestTask = null;

                // While another chest is already unlocking, the dialog opens for that chest with
                // the instant-unlock-other button, and the clicked index in eventData is not used.
                if (m_unlockingChestData != null)
                {
                    m_view.SetUnlockChestViewActive(true);

                    unlockChestTask = new UnlockChestTask(m_view.GetUnlockChestView());
                    unlockChestTask.Init(m_unlockingChestId, m_unlockingChestData);
                    unlockChestTask.InitInstantUnlockOtherChestButton();
                    return null;
                }

                int index = (int)eventData;
                m_view.SetUnlockChestViewActive(true);

                unlockChestTask = new UnlockChestTask(m_view.GetUnlockChestView());
                // Needs a prior countdown update, since m_countdownChestDataRoot is only set by
                // OnUpdateCountdownChest.
                unlockChestTask.Init(index, m_countdownChestDataRoot.Chests[index]);
                unlockChestTask.InitUnlockChestButton();
            }
            else
            {
                ShowCantOpenChestPopup();
            }
            return null;
        }

        private EventResult OnInstantUnlockChest(object eventData)
        {            
            if (m_isCanOpenChest)
            {
                m_view.transform.SetAsLastSibling();

                m_view.SetUnlockChestViewActive(true);
                UnlockChestTask unlockChestTask = new UnlockChestTask(m_view.GetUnlockChestView());
                // Instant unlock always targets the tracked unlocking chest, whatever the event
                // carried.
                unlockChestTask.Init(m_unlockingChestId, m_unlockingChestData);
                unlockChestTask.InitInstantUnlockChestButton();
            }
            else
            {
                ShowCantOpenChestPopup();
            }
            return null;
        }

        private EventResult OnUpdateWinChest(object eventData)
        {
            WinChestData winChestData = (WinChestData)eventData;

            if (winChestData == null)
                return null;

            m_winChestData = winChestData;

            LobbyWinChestSlotView slotView = m_view.GetLobbyWinChestSlotView();

            // Any other state string leaves the slot view unchanged.
            switch (m_winChestData.state)
            {
                case "unlocking":
                    slotView.SetChestState(ChestState.Unlocking);
                    slotView.SetProgressText(string.Format("{0}/{1}", m_winChestData.curWin, m_winChestData.maxWin));
                    // For example, curWin 2 and maxWin 5 show "2/5" and a bar length of 0.4.
                    slotView.SetProgressImageLength((float)m_winChestData.curWin / (float)m_winChestData.maxWin);
                    break;
                case "locked":
                    slotView.SetChestState(ChestState.Locked);
                    break;
                case "open":
                    slotView.SetChestState(ChestState.Open);
                    break;
            }
            return null;
        }

        private EventResult OnClaimWinChest(object eventData)
        {
            if (m_isCanOpenChest)
            {
                Services.Get<ChestService>().OpenChest(m_winChestData.position);

                // After opening, the win chest is locked locally for 30 seconds from the local
                // clock; Update counts this down and returns it to "unlocking".
                m_winChestData.state = "locked";
                m_winChestData.unlockaAt = DateTime.Now.AddSeconds(30);

                OnUpdateWinChest(m_winChestData);
            }
            else
            {
                ShowCantOpenChestPopup();
            }

            return null;
        }

        private EventResult OnClickWinChest(object eventData)
        {
            if (m_isCanOpenChest)
            {
                // Each click adds one win. With maxWin 3, the third click makes curWin 3 and
                // switches the chest to "open".
                m_winChestData.curWin++;

                if (m_winChestData.curWin >= m_winChestData.maxWin)
                {
                    m_winChestData.state = "open";
                }

                OnUpdateWinChest(m_winChestData);
            }
            else
            {
                ShowCantOpenChestPopup();
            }


            return null;
        }

        private EventResult OnUnlockChestButtonClick(object eventData)
        {
            if (m_isCanOpenChest)
            {
                m_view.SetUnlockChestViewActive(false);
                int index = (int)eventData;
                Services.Get<ChestService>().UnlockChest(index);
            }
            else
            {
                ShowCantOpenChestPopup();
            }

            return null;
        }

        private EventResult OnInstantUnlockChestButtonClick(object eventData)
        {
            if (m_isCanOpenChest)
            {
                m_view.SetUnlockChestViewActive(false);
                int index = (int)eventData;

                // The cost is based on the chest's remaining time at the moment of the click.
                int instantOpenCost = Services.Get<ChestService>().GetInstantOpenCost(m_countdownChestDataRoot.Chests[index].GetRemainingTime());

                // If the player cannot pay, the handler stops here and the unlock dialog stays
                // hidden.
                if (PopupManager.Instance.NeedToShowNotEnoughCurrencyDialog(instantOpenCost, Services.Get<ChestService>().GetInstantOpenCurrencyString()))
                {
                    return null;
                }

                // Tracking is dropped before the instant unlock so Update stops ticking the old
                // countdown.
                m_unlockingChestData = null;
                Services.Get<ChestService>().InstantUnlockChest(index);
            }
            else
            {
                ShowCantOpenChestPopup();
            }

            return null;
        }

        private EventResult OnGetChestButtonMaskData(object eventData)
        {
            FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
            maskData.position = m_view.GetFirstChestButtonPosition();
            maskData.sizeDelta = m_view.GetChestButtonSize();
            maskData.bias = m_view.GetChestButtonBias();
            
            // Answers the FTUE request with the first chest button's position, size and bias for
            // the tutorial mask.
            return new EventResult(true, maskData);
        }

        private EventResult OnPodiumRotateStart(object eventData)
        {
            // The chest area is hidden when the chest podium starts rotating.
            Show(false);
            return null;
        }
    }
}
