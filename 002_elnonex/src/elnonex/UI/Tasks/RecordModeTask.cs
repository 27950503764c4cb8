/*
 * Wraps a RecordModeView in a task: each subscribed UI event is passed on to the matching view
 * method, Pause and Resume map to view transitions through Show, and Update ticks the view every
 * frame. The share-reward network event sets WinStreakService.HasShard and reports the reward that
 * was earned.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;

namespace ELNONEX.UI.Tasks
{
	public class RecordModeTask : Task
	{
		//View
		private RecordModeView _view = null;

		public RecordModeTask()
		{

			_view = new RecordModeView();
			_view.Preload();
			InitEvent();
		}

		public override void Destroy()
		{
			// The view is destroyed before the base teardown, the reverse of QuickPlayStreakTask.
			if (_view != null)
			{
				_view.Destroy();
			}

			base.Destroy();
		}

		public override void Pause()
		{
			Show(false);
		}

		public override void Resume()
		{
			Show(true);
		}

		public override void Show(bool show)
		{
			if (show)
			{
				_view.TransitionIn();
			}
			else
			{
				_view.TransitionOut();
			}
		}

		public override void Update(float deltaTime)
		{
			_view.Update(deltaTime);
		}

		private void InitEvent()
		{
			this.ListenForEvent(EGameEvents.UI_RecordMode_OnRecordStart, OnRecordStart);
			this.ListenForEvent(EGameEvents.UI_RecordMode_OnRecordStop, OnRecordStop);
			this.ListenForEvent(EGameEvents.UI_RecordMode_OnRecordShare, OnShareClicked);
			this.ListenForEvent(EGameEvents.UI_RecordMode_OnRecordSave, OnSaveClicked);
			this.ListenForEvent(EGameEvents.UI_RecordMode_OnPreviewCloseClicked, OnCloseClicked);
			this.ListenForEvent(EGameEvents.UI_RecordMode_OnButtonUiClicked, OnButtonUiClicked);
			this.ListenForEvent(EGameEvents.UI_RecordMode_SetRecordTimer, SetRecordTimer);
			this.ListenForEvent(EGameEvents.Network_GetShareReward, OnShareRequest);
			// A back press is handled entirely by the view.
			ListenForEvent(EGameEvents.UI_HUD_BackPressed, (object eventData) => {
				_view.OnBackClicked();
				return null;
			});
		}

		private EventResult OnRecordStart(object eventData)
		{
			_view.OnRecordStart();
			return null;
		}

		private EventResult OnRecordStop(object eventData)
		{
			_view.OnRecordStop();
			return null;
		}

		private EventResult OnShareClicked(object eventData)
		{
			_view.Recorder_OnSahreClicked();
			return null;
		}

		private EventResult OnSaveClicked(object eventData)
		{
			_view.Recorder_OnSaveClicked();
			return null;
		}

		private EventResult OnCloseClicked(object eventData)
		{
			_view.Recorder_OnCloseClicked();
			return null;
		}

		private EventResult OnButtonUiClicked(object eventData)
		{
			_view.Recorder_OnButtonUiClicked();
			return null;
		}

		private EventResult SetRecordTimer(object eventData)
		{
			// The payload must be a float array, or the cast throws; the array is passed to the
			// view unchanged.
			var values = (float[])eventData;
			_view.SetRecordTimer(values);
			return null;
		}

		private EventResult OnShareRequest(object eventData)
		{
			var data = (ShareVideoRequest.ReplaysData)eventData;
			// This is the same flag that QuickPlayStreakTask sets when the daily share limit is
			// reached.
			Services.Get<WinStreakService>().HasShard = true;
            Services.Get<CountlyService>().SendGoldPaidOut("replay", data.earned_reward);

			return null;
		}

	}
}
