/*
 * Closes the tutorial with a reward. SetupStep raises DISABLE_CONTROL, raises local progress and
 * sends one progress update. The reply to that update triggers an unlock request for the hidden
 * award achievement. The unlock reply leads to crediting the gold and showing a reward popup,
 * whose callback schedules BACK_TO_LOBBY. Each stage is reached only through the event raised
 * after the one before.
 */
using System.Collections.Generic;

using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;
using ri.ftue;
using ri.Joystick;

namespace ELNONEX.FTUE {
    public class AwardStep : BaseFtueStep
    {
        private const string FTUE_AWARD = "hidden_ftue_award_1";

        public override void SetupStep() {
            Services.Get<EventManager>().SendEvent(EGameEvents.DISABLE_CONTROL, false);

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.Network_UpdateFtueProgressFinished, OnUpdateFtueProgressFinished);

            //ensure the player ftue complete before unlocking using UpdateFtueProgress calls
            FtueStatus.IncrementProgress(false);            
            // Progress is raised with toServer false, so this request carrying ftue_reward is the
            // only update sent. With the default argument, IncrementProgress would also send one
            // carrying 0.
            UpdateFtueProgress.Send(null, FtueGameFlowManager.ftue_reward);

            SendAnalytics();
        }

        void SendAnalytics()
        {
            Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.COMPLETE);
        }

        private EventResult OnUpdateFtueProgressFinished(object eventData)
        {
            if (m_eventListener == null)
            {
                RiDebug.LogWarning("Listener is null");
                return null;
            }

            m_eventListener.StopListeningForEvent(EGameEvents.Network_UpdateFtueProgressFinished);

            // A fresh unlock and an already-unlocked reply lead to the same handler. A player who
            // already owns the award still gets the popup and the return to the lobby.
            m_eventListener.ListenForEvent(EGameEvents.Network_UnlockedAchievement,
                OnFtueAchievementUnlocked);
            m_eventListener.ListenForEvent(EGameEvents.Network_AlreadyUnlockAchievement,
                OnFtueAchievementUnlocked);

            RiDebug.LogWarning("Unlock FTUE Award");
            AchievementUnlockRequest.Send(new List<string>() { FTUE_AWARD });

            return null;
        }

        private EventResult OnFtueAchievementUnlocked(object eventData)
        {
            m_eventListener.StopListeningForEvent(EGameEvents.Network_UnlockedAchievement);
            m_eventListener.StopListeningForEvent(EGameEvents.Network_AlreadyUnlockAchievement);
            m_eventListener.Destroy();
            DisplayFtueReward();
            return null;
        }

        private void DisplayFtueReward()
        {
            Services.Get<MainGameDataManager>().JoyStickVisualTypeValue = JoyStickVisualType.Normal;

            // The amount is looked up on the local player by the award's name rather than fixed in
            // this class.
            int gold = Services.Get<PlayerManager>().GetLocalPlayer(false).GetAchievementHardCurrencyByName(FTUE_AWARD);

            GameInventoryServices.InventoryDataRoot data = new GameInventoryServices.InventoryDataRoot();
            data.InventoryType = GameInventoryServices.InventoryTypeEnum.CURRENCY;
            data.CurrencyData = new GameInventoryServices.CurrencyData();
            data.CurrencyData.CurrencyType = "hard_currency";
            data.CurrencyData.Amount = gold;
            // The gold is credited directly. The single hard_currency entry with the same amount
            // only feeds the popup.
            Services.Get<PlayerManager>().GetLocalPlayer(false).AddGold(gold);
            PopupManager.Instance.ShowRewardUI(new List<GameInventoryServices.InventoryDataRoot>() { data }, p_window =>
            {
                OnDelayBackToLobby();
                PopupManager.Instance.CloseWindow(p_window);
            });
            Services.Get<CountlyService>().SendGoldPlayerGot("FTUE", gold);
        }

        private void OnDelayBackToLobby()
        {
            //延迟關閉，因為領獎UI 要再玩動畫
            Services.Get<TimerManager>().Schedule(1, OnDelayBackToLobbyFinished);
        }

        /// <summary>
        /// This step never raises FTUE_NEXT_STEP, so the flow manager's queue is not advanced past
        /// it.
        /// </summary>
        private void OnDelayBackToLobbyFinished(Timer timer)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.BACK_TO_LOBBY, null);
        }
    }
}
