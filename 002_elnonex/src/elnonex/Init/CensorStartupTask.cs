/*
 * Sets up the censor through CensorService synchronously in OnStart and completes at once, so
 * OnUpdate reports it done on its first poll.
 */
using ELNONEX.Init;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.Init
{
	public class CensorStartupTask : StartupTask
	{
		public CensorStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public CensorStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CensorService>().SetupCensor();
			ChangeState(TaskState.Completed);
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
