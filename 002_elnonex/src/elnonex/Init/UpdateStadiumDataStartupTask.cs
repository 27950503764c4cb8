/*
 * Startup task that requests the arena list and completes when the response event carries data. A
 * response without data shows an error popup whose button raises the restart-init event, and the
 * task stays running until then.
 */
using ELNONEX;
using ELNONEX.Event;
using GameFlowRB = ELNONEX.RB.GameFlow;

namespace ELNONEX.Init
{
    public class UpdateStadiumDataStartupTask : StartupTask
    {
        private EventListener m_listener;

        public UpdateStadiumDataStartupTask(StartupTask[] depends = null) : base(depends)
        {

        }
        public UpdateStadiumDataStartupTask(StartupTask depend = null) : base(depend)
        {

        }

        protected override void OnStart()
        {
            Service.CountlyService countlyService = ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>();
            countlyService.SendResourcesCheckingStart("stadium");

            m_listener = new EventListener();
            // The listener is registered before the request is sent, so the response event already
            // has a handler waiting for it.
            m_listener.ListenForEvent(EGameEvents.EVENT_GET_ARENAS_RESPONSE, OnGotArenas);
            HTTPRequests.GetArenas.Send();
        }

        protected override void OnReset()
        {

        }

        protected override bool OnUpdate()
        {
            return state == TaskState.Completed;
        }

        protected override void OnDestroy()
        {
            // The listener is set to null after it is destroyed, so a second OnDestroy, such as
            // one from a manager restart, does nothing.
            if (m_listener != null)
            {
                m_listener.Destroy();
                m_listener = null;
            }
        }

        private EventResult OnGotArenas(object evtData)
        {
            // Null event data is treated as a failed request; nothing else in the data is checked
            // here.
            if (evtData != null)
            {
                Service.CountlyService countlyService = ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>();
                countlyService.SendResourcesCheckingFinish("stadium");

                ChangeState(TaskState.Completed);
            }
            else {
                PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
                {
                    p_popup.transform.SetAsLastSibling();
                    p_popup.SetTitleText(LocalizationManager.Localize(GameEnums.LanguageText.INIT_STARTUPERROR_TITLE));
                    p_popup.SetBodyText(LocalizationManager.Localize(GameEnums.LanguageText.INIT_STARTUPERROR_STADIUM));
                    // Retry restarts the whole init sequence through the event manager, not just
                    // this task.
                    p_popup.SetRightButtonCallback(RestartInit);
                }, false);
            }

            return null;
        }

        private void RestartInit()
        {
            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_RESTART_INIT);
        }
    }
}
