/*
 * Startup task that waits for the SET_LOCATION game event and completes when it arrives; OnStart
 * only registers the listener.
 */
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.Init
{
    public class SetLocationTask : StartupTask
    {

        private const float TIMEOUT = 15f; //seconds
        private EventListener m_listener;

        public SetLocationTask(StartupTask[] depends = null) : base(depends)
        {

        }
        public SetLocationTask(StartupTask depend = null) : base(depend)
        {

        }

        protected override void OnStart()
        {
            RiDebug.LogWarning("starting location task");
            m_listener = new EventListener();
            m_listener.ListenForEvent(EGameEvents.SET_LOCATION, OnSetLoc);    
        }

        protected override void OnReset()
        {

        }

        protected override bool OnUpdate()
        {
            // Never reports done from here. The only completion path shown is ChangeState in
            // OnSetLoc, so the task stays running until that event is sent.
            return false;
        }

        private EventResult OnSetLoc(object evtData)
        {
            RiDebug.LogWarning("Set the user's location");
            ChangeState(TaskState.Completed);
            return null;
        }

        protected override void OnDestroy()
        {
           
        }
    }
}
