/*
 * First tutorial step. It shows the direction popup asynchronously, and when
 * UI_FTUE_MESSAGE_BUTTON_CLICK arrives it fades the BGM and advances the tutorial.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.Service;
using ri.ftue;

namespace ELNONEX.FTUE {
    public class IntroduceStep : BaseFtueStep
    {
        private GameObject m_screen;
        
        public override void SetupStep() {
            PopupManager.Instance.LoadFromResThenShowWindowAsync<FtueDirectionUI>("Assets/Bundles/UIPrefabs/Popup/FtueDirectionUi.prefab", (p_popup) =>
            {
                // Inside the load callback, the loading screen is hidden and the popup is kept for
                // Destroy. The popup is then moved last among its siblings so it draws on top,
                // input is enabled and analytics records the start.
                MainUiManager.Instance.ShowInitLoadingScreen(false);
                m_screen = p_popup.gameObject;

                //先敎教學Screen，之後Opening 動画会Setup 先別關閉ＵＩ
                m_screen.transform.SetAsLastSibling();

                MainUiManager.Instance.ActiveEventSystem();
                Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.START);
            }, "ui_ftuedirectionui");
        }

        public override void Destroy() {
            base.Destroy();
            // m_screen stays null until the load callback runs, so an earlier Destroy removes only
            // the listener.
            if(null != m_screen)
            {
                Object.Destroy(m_screen);
            }
        }

        public override void RegisterCompleteTrigger() {
            base.RegisterCompleteTrigger();
            m_eventListener.ListenForEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, OnStepComplete);
        }

        public override EventResult OnStepComplete(object eventData)
        {
            //續做opening BGM volume to 100%;
            SoundManager.Instance.PlayBgmVolumeFade(false, 0.5f, 0.0f, 1.0f, false, true);
            Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_NEXT_STEP, null);
            return base.OnStepComplete(eventData);
        }
    }
}
