/*
 * Final step of startup: it completes immediately and then broadcasts Scene_FinishedInitGame.
 */
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.Init
{
	public class FinishedStartupTask : StartupTask
	{
		public FinishedStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public FinishedStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			// State is set before the event goes out, so any handler of that event that checks
			// this task already sees it completed.
			ChangeState(TaskState.Completed);
			Services.Get<EventManager>().SendEvent(EGameEvents.Scene_FinishedInitGame, null);
		}		
		protected override void OnReset() { }
		
		protected override bool OnUpdate()
		{
			return state == TaskState.Completed;
		}
		
		protected override void OnDestroy()
		{

		}
	}
}
