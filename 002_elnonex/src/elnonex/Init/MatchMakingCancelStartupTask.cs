/*
 * Cancels matchmaking on the server during startup. It sends SendMatchMakingCancel and completes
 * when Network_GotMatchmakingCancelDone arrives. The reply's payload is not inspected, so a failed
 * cancel still completes the task, and there is no error popup path.
 */
using ELNONEX.Init;
using ELNONEX.Utils;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;


namespace ELNONEX.Init
{
	public class MatchMakingCancelStartupTask : StartupTask
	{
		private EventListener m_eventListener;
		
		public MatchMakingCancelStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public MatchMakingCancelStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesPreparingStart("matchmaking-cancel");
			m_eventListener = new GameEventListener();
			// The listener is registered before the request is sent, so a reply raised during Send
			// is still handled.
			m_eventListener.ListenForEvent(EGameEvents.Network_GotMatchmakingCancelDone, OnGotMatchMakingCancel);
			new SendMatchMakingCancel().Send(null);
		}

		protected override void OnReset() { }
		
		protected override bool OnUpdate()
		{
			return state == TaskState.Completed;
		}
		
		protected override void OnDestroy()
		{
			if (m_eventListener != null)
			{
				m_eventListener.Destroy();
				m_eventListener = null;
			}
		}
		
		private EventResult OnGotMatchMakingCancel(object eventData)
		{
			Services.Get<CountlyService>().SendResourcesPreparingFinish("matchmaking-cancel");
			ChangeState(TaskState.Completed);
			return null;
		}
	}
}
