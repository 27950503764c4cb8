/*
 * A startup task that marks itself completed as soon as it starts and then broadcasts
 * AssetBundles_Finished; OnUpdate reports done once the state is Completed.
 */
using ELNONEX.Event;

namespace ELNONEX.Init
{
	public class FinishedAssetBundleStartupTask : StartupTask
	{
		public FinishedAssetBundleStartupTask(StartupTask[] depends = null) : base(depends)
		{
		}

		public FinishedAssetBundleStartupTask(StartupTask depend = null) : base(depend)
		{
		}

		protected override void OnStart()
		{
			// State is set before the event so listeners see the task already completed.
			ChangeState(TaskState.Completed);
			Utils.Services.Get<EventManager>().SendEvent(EGameEvents.AssetBundles_Finished, null);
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
		}
	}
}
