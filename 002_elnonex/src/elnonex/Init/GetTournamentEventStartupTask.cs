/*
 * Loads the tournament event calendar through TournamentService during startup. It completes when
 * Tournament_GetEvnetFinish arrives, whatever its payload. Its analytics use the preparing start
 * and finish calls rather than the checking ones, and there is no error popup path.
 */
using ELNONEX.Init;
using ELNONEX.Service;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.Init
{
	public class GetTournamentEventStartupTask : StartupTask
	{
		private EventListener m_eventListener;
		
		public GetTournamentEventStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public GetTournamentEventStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesPreparingStart("tournament-event");
			m_eventListener = new GameEventListener();
			// Registered before LoadEventCalendar, so a finish raised during that call is still
			// handled.
			m_eventListener.ListenForEvent(EGameEvents.Tournament_GetEvnetFinish, OnGetEventFinish);
			Services.Get<TournamentService>().LoadEventCalendar();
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
		
		private EventResult OnGetEventFinish(object eventData)
		{
			Services.Get<CountlyService>().SendResourcesPreparingFinish("tournament-event");
			ChangeState(TaskState.Completed);
			return null;
		}
	}
}
