/*
 * Loads friend data during startup by calling FriendsService.Initial and counting replies until
 * two successful ones arrive. The pending-requests reply accounts for one. The other comes from
 * the online-status reply, or from OnGotFriends when no status request is sent. On the last
 * success it reports to analytics and completes. A failed reply shows an error popup whose button
 * restarts initialization.
 */
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.Utils;


namespace ELNONEX.Init
{
	public class FriendsStartupTask : StartupTask
	{
		private GameEventListener m_listener;
		/// <summary>
		/// Counts the outstanding successful replies and is reset to 2 in OnStart. Example: the
		/// pending reply takes it from 2 to 1, the friends reply sends GetOnlineStatus, and the
		/// status reply takes it from 1 to 0, completing the task.
		/// </summary>
		private int m_requestsLeft = 2;
		
		public FriendsStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public FriendsStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesCheckingStart("friends");
			m_listener = new GameEventListener();
			m_requestsLeft = 2;
			// Listeners are registered before Initial is called, so replies raised during that
			// call are still handled.
			m_listener.ListenForEvent(EGameEvents.Network_GotPendingFriendRequests, OnReqsDone);
			m_listener.ListenForEvent(EGameEvents.Network_GotFriends, OnGotFriends);
			m_listener.ListenForEvent(EGameEvents.Network_GetOnlineStatusDone, OnReqsDone);

			Services.Get<FriendsService>().Initial();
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

		private EventResult OnReqsDone(object eventData)
		{
			FinishedRequest(eventData != null);
			return null;
		}
		/// <summary>
		/// A null payload shows the error popup. Otherwise the count is taken by the online-status
		/// reply, or here when no status request goes out.
		/// </summary>
		private EventResult OnGotFriends(object eventData)
		{
			if (eventData == null)
			{
				FinishedRequest(false);
			}
			if (eventData != null)
			{
				var friendIds = Services.Get<FriendsService>().GetFriendIds();
				if (friendIds != null)
				{
					var playerMgr = Services.Get<PlayerManager>();
					if (playerMgr != null)
					{
						var player = playerMgr.GetLocalPlayer();
						if (player != null)
						{
							// Appends the local player's id to the friend id list. When the player
							// is found, the list has at least one entry and a status request is
							// sent.
							friendIds.Add(player.UserId);
						}
						else
						{
							RiDebug.LogError("Unable to get local player data when got friends data callback");
						}
					}
					else
					{
						RiDebug.LogError("Unable to get player mgr when got friends data callback");
					}
					if (friendIds.Count > 0)
					{
						GetOnlineStatus.Send(friendIds);
					}
					else
					{
						FinishedRequest(true);
					}
				}
				else
				{
					FinishedRequest(true);
				}
			}
			return null;
		}

		void FinishedRequest(bool success)
		{
			// Decrements on failure as well as on success. A failure never completes the task; it
			// only shows the popup.
			--m_requestsLeft;
			
			if (success)
			{
				if (m_requestsLeft <= 0)
				{
					Services.Get<CountlyService>().SendResourcesCheckingFinish("friends");
					ChangeState(TaskState.Completed);
				}
				return;
			}

			PopupManager.Instance.LoadDialoguePopup(p_popup => {
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize("POPUP_HEADER_ERROR"));
				p_popup.SetBodyText(LocalizationManager.Localize("POPUP_ERROR_NETWORK_FRIENDS"));
				p_popup.SetRightButtonCallback(RestartInit);
			}, false);
		}
		
		private static void RestartInit()
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_RestartInit, null);
		}
	}
}
