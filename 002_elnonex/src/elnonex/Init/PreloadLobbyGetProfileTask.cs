/*
 * Requests the player profile again before the lobby, and completes on the Network_GotProfile
 * reply without reading it. Unlike GetProfileStartupTask, it does no engine, chat or ftue setup
 * and shows no error popup, so a null reply also completes the task.
 */
using ELNONEX.Init;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.Init
{
	public class PreloadLobbyGetProfileTask : StartupTask
	{

		private EventListener m_listener;
		
		public PreloadLobbyGetProfileTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public PreloadLobbyGetProfileTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesPreparingStart("profile");
			m_listener = new EventListener();
			// Registered before GetProfile.Send, so a reply raised during the send is still
			// handled.
			m_listener.ListenForEvent(EGameEvents.Network_GotProfile, OnGetProfileComplete);
			GetProfile.Send();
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
		
		private EventResult OnGetProfileComplete(object data)
		{
			Services.Get<CountlyService>().SendResourcesPreparingFinish("profile");
			ChangeState(TaskState.Completed);
			return null;
		}
	}
}
