/*
 * Shows the mini-game picker. It gets MiniGameSelectView at construction, fills two info slots
 * after preload, and starts a local mini-game for each of three selection events. Opening it turns
 * UI interaction on, hides the 3D UI and raises the main rank UI visibility event;
 * LobbyUITask.Resume re-shows the 3D UI. Pause and Resume only flip Visible, so the view survives
 * pauses.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
    /// <summary>
    /// 小遊戲選項 UI任務類
    /// </summary>
    public class MiniGameSelectUiTask : Task
    {
        // Prefabs
        public const string UI_PREFAB_PATH = "converted/MiniGameSelectUI.prefab";

        // View
        private MiniGameSelectView m_view;

        /// <summary>
        /// 小遊戲選項UI任務類建構子
        /// </summary>
        public MiniGameSelectUiTask()
        {
            m_view = MainUiManager.Instance.GetView<MiniGameSelectView>(UI_PREFAB_PATH);
            // InitUI is the preload completion callback, so the info slots are filled only once
            // the view is ready.
            m_view.Preload(InitUI);
            ListenForEvent(EGameEvents.UI_MINIGAME_SELECT_T1, OnSelectT1);
            ListenForEvent(EGameEvents.UI_MINIGAME_SELECT_T2, OnSelectT2);
            ListenForEvent(EGameEvents.UI_MINIGAME_SELECT_T3, OnSelectT3);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_MINI_GAME_T1, OnGetFtueMiniGameT1);
        }

        private void InitUI()
        {
            //初始化小遊戲資訊
            m_view.SetMiniGameInfo(0, GameMode.CoinGame_1);
            // Slot 0 shows CoinGame_1 and slot 1 shows CoinGame_3; CoinGame_2 has a selection
            // handler but no info slot here.
            m_view.SetMiniGameInfo(1, GameMode.CoinGame_3);
        }

        /// <summary>
        /// 暫停
        /// </summary>
        public override void Pause()
        {
            Visible = false;
        }

        /// <summary>
        /// 取消暫停 (恢復)
        /// </summary>
        public override void Resume()
        {
            Visible = true;
        }

        /// <summary>
        /// 顯示UI
        /// </summary>
        /// <param name="show"></param>
        public override void Show(bool show)
        {
            if (show)
            {
                m_view.TransitionIn();
                //開啟mini game選擇UI, 關閉lobby UI
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_SET_UI_INTERACTABLE, true);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_SET_3DUI_VISIBLE, false);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_SET_MAINRANKUI_VISIBLE, 1381);
            }
            else
            {
                m_view.TransitionOut();
            }
        }

        /// <summary>
        /// 進行內部計算與更新數值
        /// </summary>
        /// <param name="deltaTime"></param>
        public override void Update(float deltaTime)
        {

        }

        public override void Destroy()
        {
            base.Destroy();

            if (null != m_view)
            {
                m_view.Destroy();
            }
        }

        #region Event Counsumers

        private EventResult OnSelectT1(object data)
        {
            // The analytics index is 1 for CoinGame_1 and 2 for CoinGame_3, one more than their
            // info slot indices.
            Services.Get<CountlyService>().SendQuickPlayMiniIndex(1);
            Services.Get<MiniGameService>().StartLocalGame(GameMode.CoinGame_1);
            return null;
        }

        private EventResult OnSelectT2(object data)
        {
            Services.Get<MiniGameService>().StartLocalGame(GameMode.CoinGame_2);
            return null;
        }

        private EventResult OnSelectT3(object data)
        {
            Services.Get<CountlyService>().SendQuickPlayMiniIndex(2);
            Services.Get<MiniGameService>().StartLocalGame(GameMode.CoinGame_3);
            return null;
        }

        private EventResult OnGetFtueMiniGameT1(object data)
        {
            var ret = new FtueMaskController.FtueMaskData();
            // Gives the FTUE mask the position and size of the first mini-game button, returned
            // synchronously as the event response.
            ret.position = m_view.GetMiniGameT1BtnPosition();
            ret.sizeDelta = m_view.GetMiniGameT1BtnSizeDelta();
            return new EventResult(true, ret);
        }
        #endregion
    }
}
