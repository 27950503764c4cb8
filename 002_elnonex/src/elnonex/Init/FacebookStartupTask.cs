/*
 * Starts Facebook initialization through FaceBookManager and completes once the manager reports
 * that it has initialized.
 */
using ELNONEX.Event;
using ELNONEX.SDK;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.Init
{
	/// <summary>
	/// Initialization task,
	/// completes when it finishes initializing Facebook
	/// </summary>
	public class FacebookStartupTask : StartupTask
	{
		public FacebookStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public FacebookStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Loading_UpdateInitText, LocalizationManager.Localize("UI_INIT_LOADING_FACEBOOK"));
			ServiceLocator<FaceBookManager>.Instance.Initialize();
		}
		
		protected override void OnReset() { }
		
		protected override bool OnUpdate()
		{
			// Polled on every update, and the state follows HasInitialized each time. It is
			// Running until the first poll where the flag is true, then Completed.
			if (ServiceLocator<FaceBookManager>.Instance.HasInitialized)
			{
				ChangeState(TaskState.Completed);
			}
			else
			{
				ChangeState(TaskState.Running);
			}
			
			return state == TaskState.Completed;
		}
		
		protected override void OnDestroy()
		{

		}
	}
}
