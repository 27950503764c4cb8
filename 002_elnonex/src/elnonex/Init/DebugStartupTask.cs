/*
 * Adds the HUDFPS component to the main UI canvas object and completes immediately. Each start
 * adds another component to the same object.
 */
using ELNONEX.Init;
using ELNONEX.Service;
using ELNONEX.Utils;


namespace ELNONEX.Init
{
	public class DebugStartupTask : StartupTask
	{
		public DebugStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public DebugStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			MainUiManager.Instance.UiCanvas.gameObject.AddComponent<HUDFPS>();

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
