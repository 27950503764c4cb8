/*
 * Authenticates the user during startup. It prefers a refreshed Facebook token and falls back to
 * the plain Auth request when no token string is available. Either request's reply arrives as a
 * Network_Authenticate event, and the task completes only when that event carries session data.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.SDK;
using Facebook.Unity;
using ELNONEX.Utils;

namespace ELNONEX.Init
{
	/// <summary>
	/// Initialization task,
	/// completes when finishes authenticating the user
	/// </summary>
	public class AuthStartupTask : StartupTask
	{
		private EventListener m_listener;
		
		public AuthStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public AuthStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			m_listener = new EventListener();
			m_listener.ListenForEvent(EGameEvents.Network_Authenticate, OnAuth);

			FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);
		}

		private void RefreshCallback(IAccessTokenRefreshResult result)
		{
			if (result.AccessToken == null) {
				Auth.Send();
			} else if (result.AccessToken != null
				&& !string.IsNullOrEmpty (result.AccessToken.TokenString)) {
				FacebookAuth.Send(result.AccessToken.TokenString);
			} else {
				Auth.Send();
			}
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
		
		private EventResult OnAuth(object evtData)
		{
			// The cast lets null through but throws on a payload of any other type. A null payload
			// leaves the task running, with no popup or retry.
			Auth.SessionData data = (Auth.SessionData)evtData;
			if (data != null)
			{
				ChangeState(TaskState.Completed);
				MainUiManager.Instance.InitLoadingScreen.SetUserId(data.userId);
			}
			return null;
		}
	}
}
