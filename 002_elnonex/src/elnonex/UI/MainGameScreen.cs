namespace ELNONEX.UI
{
    using ELNONEX.Event;
    using UnityEngine;

    /// <summary>
    /// The match's base screen (MainGameScreen prefab). Its pending panel covers the match while
    /// the game waits on the server after the end, shown and hidden by
    /// UI_MainGameScreen_PendingPanel_Request (true shows it).
    /// </summary>
    public class MainGameScreen : ScreenBase
    {
        private GameObject m_pendingPanel;

        private GameEventListener m_eventListener;

        public MainGameScreen()
        {
            this.LoadScreen("Assets/Bundles/UIPrefabs/MainGameScreen.prefab", CanvasType.Normal, true, "ui_prefabs");
            if (Root != null)
            {
                Transform pendingPanel = Root.transform.Find("PendingPanel");
                m_pendingPanel = pendingPanel != null ? pendingPanel.gameObject : null;
                SetPendingPanelActive(false);
            }

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.UI_MainGameScreen_PendingPanel_Request, OnPendingPanelRequest);
        }

        public override void Destroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
            base.Destroy();
        }

        private EventResult OnPendingPanelRequest(object eventData)
        {
            SetPendingPanelActive((bool)eventData);
            return null;
        }

        private void SetPendingPanelActive(bool active)
        {
            if (m_pendingPanel != null)
            {
                m_pendingPanel.SetActive(active);
            }
        }
    }
}
