/*
 * Downloads the asset bundle catalog as one step of the startup sequence, and completes when
 * BuildScenes reports that the bundles are ready. OnStart posts loading text and progress, then
 * registers a failure listener. It subscribes to the BuildScenes finish callback before starting
 * the download. On success it sets a static flag, completes the task and starts loading
 * localization from the bundles. On failure it reports to analytics and shows an error popup whose
 * button restarts initialization.
 */
using System;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.Init
{
	/// <summary>
	/// Initialization task,
	/// completes when finished grabbing asset bundles.
	/// </summary>
	public class AssetBundleStartupTask : StartupTask
	{
		private GameEventListener m_listener;
		
		/// <summary>
		/// Static, so it outlives this instance. After initialization restarts, a new task sees the
		/// flag set and completes at once without downloading again.
		/// </summary>
		private static bool m_haveBundlesBeenLoaded = false;
		
		public AssetBundleStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public AssetBundleStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesCheckingStart("asset-bundle");
			Services.Get<EventManager>().SendEvent(EGameEvents.Loading_UpdateInitText, LocalizationManager.Localize("UI_INIT_LOADING_ASSET_BUNDLES"));
			if (m_haveBundlesBeenLoaded)
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.Loading_Progress, 1.0f);
				ChangeState(TaskState.Completed);
				return;
			}

			// Drops any listener left from an earlier start, so the failure handler is registered
			// only once.
			if (m_listener != null)
			{
				m_listener.Destroy();
			}
			
			Services.Get<EventManager>().SendEvent(EGameEvents.Loading_Progress, 0.0f);
			m_listener = new GameEventListener();
			m_listener.ListenForEvent(EGameEvents.MainGame_AssetBundleLoadFailure, OnAssetBundleFailure);
			
			// Subscribed before DownloadCatalog, so a finish reported during that call still
			// reaches OnBundlesLoaded.
			BuildScenes.Instance.OnAssetsBundleFinishCb += OnBundlesLoaded;
			BuildScenes.Instance.DownloadCatalog();
		}

		protected override void OnReset() { }
		
		protected override bool OnUpdate()
		{
			return state == TaskState.Completed;
		}
		
		protected override void OnDestroy()
		{
			if (m_listener != null)
			{
				m_listener.Destroy();
				m_listener = null;
			}
			
			// BuildScenes is a singleton whose delegate holds a reference to this task.
			// Unsubscribing stops it from invoking OnBundlesLoaded on a destroyed task.
			BuildScenes.Instance.OnAssetsBundleFinishCb -= OnBundlesLoaded;
		}

		private EventResult OnAssetBundleFailure(object evtData)
		{
			// Stops listening first, so later failure events send no more reports and stack no
			// more popups. A non-null payload must be a string, or the cast throws.
			m_listener.StopListeningForEvent(EGameEvents.MainGame_AssetBundleLoadFailure);

			ELNONEX.Countly.CountlyNative.SendException(string.Format("[AssetBundleStartupTask] failed to download asset bundle {0},\n\nStackTrace:{1}",
				evtData != null ? (string)evtData : "unknown", System.Environment.StackTrace));
			
			PopupManager.Instance.LoadDialoguePopup(p_popup => {
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize("POPUP_HEADER_ERROR"));
				p_popup.SetBodyText(LocalizationManager.Localize("POPUP_ERROR_NETWORK_ASSETBUNDLE"));
				p_popup.SetRightButtonCallback(RestartInit);
			}, false);
			
			return null;
		}
		private void OnBundlesLoaded()
		{
			Services.Get<CountlyService>().SendResourcesCheckingFinish("asset-bundle");
			Services.Get<EventManager>().SendEvent(EGameEvents.Loading_Progress, 1.0f);
			m_haveBundlesBeenLoaded = true;
			ChangeState(TaskState.Completed);
			
			LocalizationManager.StartLoadFromBundle(GameUtil.GetSystemLang());
		}
		
		private void RestartInit()
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_RestartInit, null);
		}
	}
}
