/*
 * Runs the level-up popup: it loads its view from a bundle, shows it with the new level and that
 * level-up's currency rewards, and handles the view's open, close and next-step events. SetData
 * totals the rewards and shows the lobby balances without them. OnNextStep then starts the view's
 * exit transition. OnCloseEnd then hands off to OnButtonOkClick. There the player either gets a
 * reward popup or the task closes directly. The player's stored last level is only moved forward
 * at that final step, so SetData and OnButtonOkClick both see the same level range and compute the
 * same totals.
 */
using UnityEngine;
using ELNONEX.UI.Views;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Service;

namespace ELNONEX.UI.Tasks
{
    public class LevelUpUITask : ELNONEX.StateManagement.Task
    {
        private const string UI_PREFAB_PATH = "converted/LevelUpUI.prefab";

        private LevelUpUIView   m_view;
        /// <summary>
        /// Set true by Show(true) and false by Pause; nothing else changes it.
        /// </summary>
        private bool m_isShowing = false;

        /// <summary>
        /// isClicked stops repeated next-step events from starting more than one exit transition.
        /// delayShow records a Resume that arrived before the view was loaded. GoToReward is
        /// decided in SetData and read in OnButtonOkClick.
        /// </summary>
        bool                    isClicked = false;
        bool                    delayShow = false;
        bool                    GoToReward = false;

        public LevelUpUITask()
        {

            // The view is stored and preloaded in the result callback, and OnPreload replays a
            // pending Show once preloading ends.
            Services.Get<ResourceManager>().LoadUIFromBundle<LevelUpUIView>(UI_PREFAB_PATH, MainUiManager.Instance.UiCanvas, OnPreload, delegate(LevelUpUIView result)
            {
                m_view = result;
                m_view.Preload();
                
            }, "ui_levelup");

            ListenForEvent(EGameEvents.UI_LevelUpReward_OnOpenEnd, OnOpenEnd);
            ListenForEvent(EGameEvents.UI_LevelUpReward_OnCloseEnd, OnCloseEnd);
            ListenForEvent(EGameEvents.UI_LevelUpReward_OnNextStep, OnNextStep);
        }

        public bool IsShowing()
        {
            return m_isShowing;
        }

        void OnPreload()
        {
            // Covers a Resume that ran while m_view was still null.
            if (delayShow)
                Show(true);
        }

        public override void Destroy()
        {
            base.Destroy();
            
            if (null != m_view)
            {
                m_view.Destroy();
            }
        }

        public override void Pause()
        {
            if (null != m_view)
            {
                m_view.Close();
            }

            m_isShowing = false;
        }

        public override void Resume()
        {
            // Without a loaded view the show is deferred to OnPreload instead of dereferencing a
            // null view in Show.
            if (null != m_view)
            {
                Show(true);
            }
            else
            {
                delayShow = true;
            }
        }
        
        public override void Show(bool show)
        {
            // Show(false) does nothing here; hiding is done by Pause. Show(true) needs m_view to
            // be loaded.
            if (show)
            {
                SetData();
                m_view.TransitionIn();
                m_isShowing = true;
            }
        }

        public override void Update(float deltaTime)
        {
            
        }

        public void SetData()
        {
            isClicked = false;

            // Rewards for every level between the stored last level and the current level are
            // summed. For example, lastLevel 3 and currentLevel 5 give i = 3 and 4, read entries 2
            // and 3, and report level-ups 4 and 5 to analytics.
            int lastLevel = Services.Get<PlayerManager>().GetLocalPlayer().GetLastLevel();
            int currentLevel = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.level;
            int countGold = 0;
            int countCoin = 0;
            for (int i = lastLevel; i < currentLevel; i++)
            {
                var data = Services.Get<PlayerManager>().GetLocalPlayer().GetXpLevelRewardData();
                countGold += data [i-1].bills;
                countCoin += data [i-1].coins;
                Services.Get<CountlyService>().SendPlayerLevelUp(i + 1);
            }             

            if (countGold != 0 || countCoin != 0)
                GoToReward = true;
            else         
                GoToReward = false;

			if (countGold > 0) {

				// The lobby is sent the balance minus this level-up's reward, so its displayed
				// gold and coins exclude the reward before the reward popup appears.
				int currentGold = Services.Get<PlayerManager>().GetLocalPlayer(false).Gold - countGold;
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_SetDiamond, currentGold);
			}

			if (countCoin > 0) {

				int currentCoin = Services.Get<PlayerManager> ().GetLocalPlayer (false).Coin - countCoin;
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_SetCoin, currentCoin);
			}

            m_view.SetCurrentLevel(currentLevel);
        }

        public EventResult OnOpenEnd(object data)
        {
            m_view.SetOkButtonActive(true);
            m_view.PlayAnimation("RightAndLeftLight_Roop");
            return null;
        }

        public EventResult OnCloseEnd(object data)
        {
            m_view.Close();
            m_view.SetOkButtonActive(false);
            // Closing the view first and then running the OK logic makes the end of the close
            // animation the step that leads to the reward popup or the final close.
            OnButtonOkClick();

            return null;
        }

        public void OnButtonOkClick()
        {
            if (GoToReward)
            {
                // UpdateLastLevel has not run yet, so this recomputation covers the same levels
                // that SetData summed.
                int lastLevel = Services.Get<PlayerManager>().GetLocalPlayer().GetLastLevel();
                int currentLevel = Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.level;

                XpLevelRewardData Reward = new XpLevelRewardData();
                Reward.bills = 0;
                Reward.coins = 0;
                for (int i = lastLevel; i < currentLevel; i++)
                {
                    var data = Services.Get<PlayerManager>().GetLocalPlayer().GetXpLevelRewardData();
                    Reward.bills += data [i-1].bills;
                    Reward.coins += data [i-1].coins;
                }

                var listItemData = new System.Collections.Generic.List<GameInventoryServices.InventoryDataRoot>();
                if (Reward.bills > 0)
                {
                    var gBill = new GameInventoryServices.InventoryDataRoot();
                    gBill.CurrencyData = new GameInventoryServices.CurrencyData();
                    gBill.CurrencyData.CurrencyType = "hard_currency";
                    gBill.CurrencyData.Amount = Reward.bills;
                    listItemData.Add(gBill);
                }
                if (Reward.coins > 0)
                {
                    var gBill = new GameInventoryServices.InventoryDataRoot();
                    gBill.CurrencyData = new GameInventoryServices.CurrencyData();
                    gBill.CurrencyData.CurrencyType = "soft_currency";
                    gBill.CurrencyData.Amount = Reward.coins;
                    listItemData.Add(gBill);
                }


                // The last level is only advanced, and the flags reset, when the reward popup
                // calls back. Until then, showing the task again would recount the same rewards.
                PopupManager.Instance.ShowRewardUI(listItemData, (GameObject a) =>
                    {
                        Services.Get<PlayerManager>().GetLocalPlayer().UpdateLastLevel();
                        CheckTournamentUnlock();

                        isClicked = false;
						GoToReward = false;
                    }, true);

                // These analytics events fire right after the reward popup is requested, without
                // waiting for its callback.
                if (Reward.bills != 0)
                {
                    Services.Get<ELNONEX.Service.CountlyService>().SendGoldPlayerGot("level-up", Reward.bills);
                }

                if (Reward.coins != 0)
                {
                    Services.Get<ELNONEX.Service.CountlyService>().SendCoinPlayerGot("level-up", Reward.coins);
                }

            }
            else
            {
                // With no reward, the last level is advanced at once, and the close and FTUE
                // events are sent directly.
                Services.Get<PlayerManager>().GetLocalPlayer().UpdateLastLevel();
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_LevelUp_Close, null);
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_FtueName_ShowLevelupUI, true);
				CheckTournamentUnlock();
            }
        }

        private void CheckTournamentUnlock()
        {
            // The new-tournament event is sent only when the player's unlock flag is still false
            // and the tournament service does not report the tournament as locked.
            if(Services.Get<PlayerManager>().GetLocalPlayer().TournamentUnlock)
                return;

            if (Services.Get<TournamentService>().IsLockTournment())
                return;

            Services.Get<EventManager>().SendEvent(EGameEvents.UI_Tournament_NewUnLockTournament, null);
        }

        public EventResult OnNextStep(object data)
        {
            // Reset to false by SetData and by the reward popup callback, which lets the next
            // showing transition out again.
            if (!isClicked)
            {
                isClicked = true;
                m_view.TransitionOut();
            }
            
            return null;
        }
    }
}
