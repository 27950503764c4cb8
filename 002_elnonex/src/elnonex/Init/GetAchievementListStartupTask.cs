/*
 * Fetches the achievement list during startup and hands it to PlayerManager. The reply arrives as
 * Network_GotAchievementList. A non-null list is reported to analytics and stored, and the task
 * completes. A null list shows an error popup whose button sends Lobby_RestartInit.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;


namespace ELNONEX.Init
{
	public class GetAchievementListStartupTask : StartupTask
	{
		private EventListener m_listener;
		
		public GetAchievementListStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public GetAchievementListStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesCheckingStart("achievement-list");
			m_listener = new EventListener();
			m_listener.ListenForEvent(EGameEvents.Network_GotAchievementList, OnGotAchievementListData);
			AchievementListRequest.Send();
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

		private EventResult OnGotAchievementListData(object data)
		{
			// The cast passes null through to the error branch, but throws if the payload is of
			// another type.
			var gotAchievementsListResult = (AchievementListRequest.AchievementListDataRoot)data;
			if (gotAchievementsListResult != null)
			{
				Services.Get<CountlyService>().SendResourcesCheckingFinish("achievement-list");
				Services.Get<PlayerManager>().InitAchievementListData(gotAchievementsListResult);
				ChangeState(TaskState.Completed);
			}
			else
			{
				// The task stays running in this branch; only the popup's button moves startup on.
				PopupManager.Instance.LoadDialoguePopup(p_popup => {
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("POPUP_HEADER_ERROR"));
					p_popup.SetBodyText(LocalizationManager.Localize("POPUP_ERROR_NETWORK_ACHI"));
					p_popup.SetRightButtonCallback(RestartInit);
				}, false);
			}
			
			return null;
		}
		private void RestartInit()
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_RestartInit, null);
		}
	}
}
