/*
 * Runs as a startup step that loads AI data and completes when the MainGame_AIDataLoaded event
 * arrives with data. OnStart registers the listener before asking AIService to load, so the event
 * is handled even if it fires during the load call. OnUpdate then reports done once the state is
 * Completed.
 */
using ELNONEX.AI.Utility;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.Service;

namespace ELNONEX.Init
{
    /// <summary>
    /// 一个初始化任务模块
    /// </summary>
    public class AIStartupTask : StartupTask
    {
        public AIStartupTask(StartupTask[] depends = null): base(depends)
        {
        }
        public AIStartupTask(StartupTask depend = null): base(depend)
        {
        }
        protected override void OnStart()
        {
            Services.Get<CountlyService>().SendResourcesCheckingStart("AI");
            m_listener = new GameEventListener();
            m_listener.ListenForEvent(EGameEvents.MainGame_AIDataLoaded, OnAILoaded);
            Services.Get<AIService>().load();
        }

        protected override void OnReset()
        {
        }

        protected override bool OnUpdate()
        {
            return state == TaskState.Completed;
        }

        /// <summary>
        /// Releases the listener so later AI load events do not reach this task.
        /// </summary>
        protected override void OnDestroy()
        {
            if (m_listener != null)
            {
                m_listener.Destroy();
                m_listener = null;
            }
        }

        EventResult OnAILoaded(object eventData)
        {
            // Null data shows an error dialog and leaves the task incomplete; the dialog's right
            // button sends MainGame_ReloadGame.
            if (eventData == null)
            {
                PopupManager.Instance.LoadDialoguePopup(delegate(DialoguePopup p_popup)
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(52));
                    p_popup.SetBodyText(LocalizationManager.Localize(766));
                    p_popup.SetRightButtonCallback(RestartInit);
                }, false);
                return null;
            }

            // The finish report and the state change happen only for non-null data.
            Services.Get<CountlyService>().SendResourcesCheckingFinish("AI");
            ChangeState(TaskState.Completed);
            return null;
        }

        static void RestartInit()
        {
            Services.Get<EventManager>().SendEvent((int)EGameEvents.MainGame_ReloadGame, null);
        }

        private GameEventListener m_listener;
    }
}
