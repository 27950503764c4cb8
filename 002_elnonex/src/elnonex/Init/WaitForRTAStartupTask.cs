/*
 * Startup task that asks RTAService to reconnect and then polls it on each update until it has
 * either authenticated or failed. Authentication completes the task. Failure marks it failed and
 * shows a popup whose retry button raises the restart-init event.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Networking.Realtime;

namespace ELNONEX.Init
{
    public class WaitForRTAStartupTask : StartupTask
    {

        public WaitForRTAStartupTask(StartupTask[] depends = null) : base(depends)
        {

        }
        public WaitForRTAStartupTask(StartupTask depend = null) : base(depend)
        {

        }

        protected override void OnStart()
        {
            Service.CountlyService countlyService = ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>();
            countlyService.SendResourcesCheckingStart("RTA");

            // Reconnect is only started here; its outcome is read from the service flags in
            // OnUpdate.
            ELNONEX.Utils.Services.Get<RTAService>().Reconnect();
        }

        protected override void OnReset()
        {

        }

        protected override bool OnUpdate()
        {
            // If no RTAService is registered, nothing changes and the task keeps waiting.
            if(ELNONEX.Utils.Services.Has<RTAService>())
            {
                RTAService rtaService = ELNONEX.Utils.Services.Get<RTAService>();
                // Failure is checked before success, so if both flags are set the task is marked
                // failed.
                if (rtaService.FailedToAuth)
                {
                    ChangeState(TaskState.Failed);
                    PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) =>
                   {
                       p_popup.transform.SetAsLastSibling();
                       p_popup.SetTitleText(LocalizationManager.Localize(GameEnums.LanguageText.INIT_STARTUPERROR_TITLE));
                       p_popup.SetBodyText(LocalizationManager.Localize(GameEnums.LanguageText.INIT_STARTUPERROR_DISCONNECTED));
                       p_popup.SetRightButtonText(LocalizationManager.Localize(GameEnums.LanguageText.COMMON_RETRY));
                       p_popup.SetRightButtonCallback(RestartInit);
                   }, false);
                }
                else if (rtaService.HasAuthed)
                {
                    Service.CountlyService countlyService = ELNONEX.Utils.Services.Get<ELNONEX.Service.CountlyService>();
                    countlyService.SendResourcesCheckingFinish("RTA");

                    ChangeState(TaskState.Completed);
                }
            }

            // Returns true only once the task has completed; a failed task also returns false
            // here.
            return state == TaskState.Completed;
        }

        protected override void OnDestroy()
        {

        }

        private static void RestartInit()
        {
            // The failure flag is cleared before the restart, so the next run's first update does
            // not fail at once on the old result.
            if (ELNONEX.Utils.Services.Get<RTAService>().FailedToAuth)
            {
                ELNONEX.Utils.Services.Get<RTAService>().FailedToAuth = false;
            }

            ELNONEX.Utils.Services.Get<EventManager>().SendEvent(EGameEvents.EVENT_RESTART_INIT);
        }
    }
}
