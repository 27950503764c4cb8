/*
 * Drives the highlight-recording screen as a Task. Its view loads asynchronously from the
 * "ui_prefabs" bundle, while the event handlers are registered at once in the constructor and can
 * fire before the view exists. Showing hides the car camera root and plays the view's transition.
 * Handlers fill the goal and save preview, move the goal carousel, and share a recording through
 * Megacool, possibly granting a share reward. Sharing sets RiEngine's isIgnoreOverTimeRestart
 * flag, which Destroy clears.
 */
using System.Collections;

using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI.Views;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.UI.Tasks
{
	public class RecordHighlightUiTask : Task
	{
		public const string UI_PREFAB_PATH = "converted/RecordHighlightUI.prefab";

		/// <summary>
		/// Null until the bundle load callback assigns it.
		/// </summary>
		RecordHighlightUiView m_uiView;

		public RecordHighlightUiTask()
		{
			Services.Get<ResourceManager>().LoadUIFromBundle<RecordHighlightUiView>(UI_PREFAB_PATH, MainUiManager.Instance.UiCanvas, null, (result) => { m_uiView = result; m_uiView.Preload(null); }, "ui_prefabs");
			this.InitEvent();
		}

		/// <summary>
		/// Pause()
		/// </summary>
		public override void Pause()
		{
			Show(false);
		}

		/// <summary>
		/// Resume()
		/// </summary>
		public override void Resume()
		{
			Show(true);
		}

		/// <summary>
		/// Show
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		public override void Show(bool show)
		{
			// The car camera root is deactivated even before the view has loaded, and hiding does
			// not reactivate it.
			if (show)
			{
				var mCarCam = ELNONEX.Utils.Services.Get<MainGameDataManager>().CarCamera;
				if (mCarCam != null)
					mCarCam.Root.SetActive(false);
				if (null == m_uiView)
					return;
				m_uiView.TransitionIn(null);
			}
			else
			{
				if (null == m_uiView)
					return;
				m_uiView.TransitionOut(null);
			}
		}

		public override void Update(float deltaTime)
		{
		}

		/// <summary>
		/// Clears the flag that OnShareRecordClicked sets, destroys the view if it loaded, then
		/// lets the base Task finish.
		/// </summary>
		public override void Destroy()
		{
			RiEngine.Instance.isIgnoreOverTimeRestart = false;
			if (null != m_uiView)
				m_uiView.Destroy();		
			base.Destroy();
		}

		/// <summary>
		/// Inits the event.
		/// </summary>
		private void InitEvent()
		{
			ListenForEvent(EGameEvents.UI_RecordMode_PreviewInit, this.OnPreviewInit, true, 99);
			ListenForEvent(EGameEvents.UI_RecordMode_ShareRecord, OnShareRecordClicked, false);
			ListenForEvent(EGameEvents.UI_RecordMode_ShowGoalList, this.OnGoalToggleClicked, false);
			ListenForEvent(EGameEvents.UI_RecordMode_ShowSaveList, this.OnSaveToggleClicked, false);
			ListenForEvent(EGameEvents.UI_RecordMode_ResetShareButton, ResetShareButton, false);
			ListenForEvent(EGameEvents.UI_HUD_BackPressed, OnBackPressed, false);			
			ListenForEvent(EGameEvents.UI_RecordMode_OnRecordIdleClicked, OnRecordIdleClicked, false);
			ListenForEvent(EGameEvents.Network_GetShareStatus, OnCheckShareStatus, true, 99);
		}

		/// <summary>
		/// Raises the preview init event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private EventResult OnPreviewInit(object eventData)
		{
			if (m_uiView == null)
			{
				return null;
			}
			// eventData is a Hashtable whose "goals" and "saves" entries are string arrays. The
			// arena prefab name is the arena image index padded to two digits plus "_power"; for
			// example, index 3 gives "03_power".
			Hashtable ht = (Hashtable)eventData;
			var goals = ht["goals"] as string[];
			var saves = ht["saves"] as string[];

			var data = Utils.Services.Get<MainGameDataManager>();
			string arenaImgName = data.GetArenaImageIndex().ToString("D2");
			string arenaPrefabName = string.Format("{0}_power", arenaImgName);
			m_uiView.ClonePreview(arenaPrefabName, goals, saves);

			//show score
			string homeScore = "00";
			// Both scores default to "00". When goals exist, fields 3 and 4 of the last goal's
			// comma-separated record become the home and away scores; for example, "a,b,c,2,1"
			// yields "2" and "1".
			string awyScore = "00";
			if (goals.Length > 0)
			{
				string[] args = goals[goals.Length - 1].Split(new char[] { ',' });
				homeScore = string.Format("{0:00}", args[3]);
				awyScore = string.Format("{0:00}", args[4]);
			}
			m_uiView.SetScore(homeScore, awyScore);

			return null;
		}

		/// <summary>
		/// Raises the share record clicked event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private static EventResult OnShareRecordClicked(object eventData)
		{
			// Null data is ignored. Otherwise it sets isIgnoreOverTimeRestart, which Destroy
			// clears, and shares the recording id through Megacool with empty data and an empty
			// relative URL.
			if (eventData == null)
			{
				return null;
			}
			RiEngine.Instance.isIgnoreOverTimeRestart = true;
			var id = eventData as string;

			var config = new MegacoolShareConfig
			{
				RecordingId = id,
				Data = new System.Collections.Generic.Dictionary<string, string>(),
				Url = new System.Uri(string.Empty, System.UriKind.Relative)
			};
			Megacool.Instance.Share(config);

			// The reward branch runs only for major versions below 5, or 5 with minor 0; for
			// example, 5.1 and 6.0 skip it. Rewards are requested and UI_ClaimApiReward is raised
			// only while HasShard is false. HasShard is then set, blocking repeats until
			// OnCheckShareStatus recomputes it.
			if (GameUtil.DeviceVersionMajor() <= 5)
			{
				if (GameUtil.DeviceVersionMajor() < 5 || GameUtil.DeviceVersionMinor() < 1)
				{
					if (!Utils.Services.Get<MainGameDataManager>().HasShard)
					{
						HTTPRequests.ShareVideoRequest.GetRewards();
						Utils.Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.UI_ClaimApiReward, null, false);
					}
					Utils.Services.Get<MainGameDataManager>().HasShard = true;
				}
			}
			return null;
		}

		/// <summary>
		/// Raises the goal toggle clicked event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private EventResult OnGoalToggleClicked(object eventData)
		{
			m_uiView.OnGoalToggleClicked();
			return null;
		}

		/// <summary>
		/// Raises the save toggle clicked event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private EventResult OnSaveToggleClicked(object eventData)
		{
			m_uiView.OnSaveToggleClicked();
			return null;
		}

		/// <summary>
		/// Raises the back pressed event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private static EventResult OnBackPressed(object eventData)
		{
			Utils.Services.Get<EventManager>().SendEvent(EGameEvents.VIDEO_BACK_TO_SCENE, null, false);
			return null;
		}

		/// <summary>
		/// Resets the share button.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private EventResult ResetShareButton(object eventData)
		{
			m_uiView.ResetShareButton();
			return null;
		}

		/// <summary>
		/// Raises the check share status event.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		private EventResult OnCheckShareStatus(object eventData)
		{
			// HasShard becomes true once total_shared reaches daily_limit, for example 3 of 3, and
			// it is stored even when the view has not loaded. The message then shows text 1458 at
			// the limit, or else text 1457 formatted with GetShareRewardLimite.
			var replay = (HTTPRequests.ShareVideoRequest.ReplaysData)eventData;
			var data = Services.Get<MainGameDataManager>();
			data.HasShard = replay.total_shared >= replay.daily_limit;
			if (m_uiView == null)
			{
				return null;
			}
			m_uiView.m_shareMessage.text 
				= data.HasShard ? LocalizationManager.Localize(1458)
				: string.Format(LocalizationManager.Localize(1457), data.GetShareRewardLimite());
			return null;
		}
		/// <summary>
		/// eventData is a boxed int page index. The goal carousel moves one page toward it per
		/// call: right when the target is higher, left when it is lower, not at all when equal. For
		/// example, a target of 4 from page 2 moves right to page 3.
		/// </summary>
		private EventResult OnRecordIdleClicked(object eventData)
		{
			int compareID = (int)eventData;
			int goalid = m_uiView.m_goalSnapHorizontal.GetCurrentPage();
			if (compareID > goalid)
			{
				m_uiView.m_goalSnapHorizontal.OnRightButtonClicked();
			}
			else if (compareID < goalid)
			{
				m_uiView.m_goalSnapHorizontal.OnLeftButtonClicked();
			}
			return null;
		}
	}
}
