/*
 * Runs two requests in sequence during startup: app data first, then matchmaking info. A true
 * app-data reply starts the matchmaking request. Its reply is forwarded as MatchMaking_UpdatePing
 * before the task completes. Each stage is timed with its own analytics start and finish.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Utils;
using ELNONEX.Service;

namespace ELNONEX.Init
{
	public class GetAppDataStartupTask : StartupTask
	{
		private EventListener m_listener;
		
		public GetAppDataStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public GetAppDataStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			m_listener = new EventListener();
			m_listener.ListenForEvent(EGameEvents.Network_GotAppData, OnGotAppData);
			m_listener.ListenForEvent(EGameEvents.Network_GotMatchmakingInfo, OnGotMatchMakingInfo);
			Services.Get<CountlyService>().SendResourcesCheckingStart("app-data");
			GetAppData.Send();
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
		}

		private EventResult OnGotAppData(object data)
		{
			// Only a boxed bool true counts as success. False, null or any other payload type
			// shows the error popup.
			if (data is bool && (bool)data)
			{
				Services.Get<CountlyService>().SendResourcesCheckingFinish("app-data");
				// Sent only after app data succeeds; the matchmaking listener registered in
				// OnStart then completes the task.
				new ELNONEX.HTTPRequests.GetMatchMakingInfo().Send(null);
				Services.Get<CountlyService>().SendResourcesCheckingStart("match-making");
			}
			else
			{
				PopupManager.Instance.LoadDialoguePopup(p_popup => {
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("POPUP_HEADER_ERROR"));
					p_popup.SetBodyText(LocalizationManager.Localize("POPUP_ERROR_NETWORK_APPDATA"));
					p_popup.SetRightButtonCallback(RestartInit);
				}, false);
			}
			
			return null;
		}
		private EventResult OnGotMatchMakingInfo(object data)
		{
			// The payload is forwarded without a null check, and the task completes whatever it
			// holds. A payload of another type makes the cast throw.
			PvpServerData pvpServer = (PvpServerData)data;
			Services.Get<EventManager>().SendEvent(EGameEvents.MatchMaking_UpdatePing, pvpServer);
			Services.Get<CountlyService>().SendResourcesCheckingFinish("match-making");
			ChangeState(TaskState.Completed);
			return null;
		}

		private void RestartInit()
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_RestartInit, null);
		}
	}
}
