/*
 * Cancels the local player's pending match challenge during startup. With no stored match key it
 * completes at once. Otherwise it sends CancelChallenge and completes when
 * Network_CancelChallengeDone arrives, without inspecting the reply.
 */
using ELNONEX.Init;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;


namespace ELNONEX.Init
{
	public class MatchRoomCancelStartupTask : StartupTask
	{
		private EventListener m_eventListener;

		public MatchRoomCancelStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public MatchRoomCancelStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesPreparingStart("match-room-cancel");
			m_eventListener = new GameEventListener();
			m_eventListener.ListenForEvent(EGameEvents.Network_CancelChallengeDone, OnCancelChallenge);
			string matchKey = Services.Get<PlayerManager>().GetLocalPlayer().GetMatchKey();
			
			// A null key and an empty key both mean there is no challenge to cancel.
			if (string.IsNullOrEmpty(matchKey))
			{
				Services.Get<CountlyService>().SendResourcesPreparingFinish("match-room-cancel");
				ChangeState(TaskState.Completed);
			}
			else
			{
				CancelChallenge.Send(matchKey);
				// The key is cleared locally right after sending, before the reply, so a later run
				// of this task finds it empty and completes immediately.
				Services.Get<PlayerManager>().GetLocalPlayer().SetMatchKey(string.Empty);
			}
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

		private EventResult OnCancelChallenge(object eventData)
		{
			Services.Get<CountlyService>().SendResourcesPreparingFinish("match-room-cancel");
			ChangeState(TaskState.Completed);
			return null;
		}
	}
}
