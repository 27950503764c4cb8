/*
 * Fetches the player profile during startup and initializes the engine and chat from it. It then
 * reconciles the player's ftue progress with the current ftue version. A profile already on the
 * current version completes at once. A player who finished an older version is moved to the new
 * version's full step count; after the server confirms, the version number is updated and the task
 * completes. A player midway through an older version gets an account reset, has local garage data
 * deleted and restarts initialization, so the task never completes on that path.
 */
using Facebook.Unity;
using ELNONEX.Event;
using ELNONEX.HTTPRequests;
using ELNONEX.SDK;
using ELNONEX.Service;
using ELNONEX.Utils;
using Ri.Social;

namespace ELNONEX.Init
{
	public class GetProfileStartupTask : StartupTask
	{
		/// <summary>
		/// Target version for migration. It indexes Versioning.NumSteps, as the stored
		/// client__ftueVersion does.
		/// </summary>
		private const int CurrentFtueVersion = 2;

		private EventListener m_listener;
		
		public GetProfileStartupTask(StartupTask[] depends = null) : base(depends)
		{
			
		}
		
		public GetProfileStartupTask(StartupTask depend = null) : base(depend)
		{
			
		}
		
		protected override void OnStart()
		{
			Services.Get<CountlyService>().SendResourcesCheckingStart("profile");
			m_listener = new EventListener();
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
			GetProfile.ProfileDataRoot profileData = (GetProfile.ProfileDataRoot)data;
			
			if (profileData != null)
			{
				// Assure the main singleton has been created and is initialized
				RiEngine.Instance.Initialize(profileData);
				Services.Get<CountlyService>().SendFirstRun();

				// Registers a ChatManager only when none exists, so a restarted initialization
				// reuses the existing one.
				if (!Services.Has<ChatManager>())
				{
					Services.Set<ChatManager>(new ChatManager());
				}
				Services.Get<IChatService>().Connect(Services.Get<PlayerManager>().GetLocalPlayer().UserId);
				Services.Get<PlayerManager>().GetLocalPlayer().UpdateLastLevel();
				CheckFtueProgress();
			}
			else
			{
				PopupManager.Instance.LoadDialoguePopup(p_popup => {
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("POPUP_HEADER_ERROR"));
					p_popup.SetBodyText(LocalizationManager.Localize("POPUP_ERROR_NETWORK_PROFILE"));
					p_popup.SetRightButtonCallback(RestartInit);
				}, false);
			}
			
			return null;
		}

		void CheckFtueProgress()
		{
			var p = Services.Get<PlayerManager>().GetLocalPlayer();
			var data = p.GetProfile().data;
			// Marks ftue complete, locally and on the server, once progress reaches the step count
			// of the player's stored version. The announcement timer is then set to the current
			// time.
			if (data.ftue_progress >= ri.ftue.Versioning.NumSteps[data.client__ftueVersion] && !data.client__ftueComplete)
			{
				data.client__ftueComplete = true;
				SetUserProfileData.Send(new SetUserProfileData.ftueComplete
				{
					client__ftueComplete = data.client__ftueComplete
				});
				PopupManager.Instance.LastAutoCheckAnnouncementTime = UnityEngine.Time.time;
			}
			if (data.client__ftueVersion != CurrentFtueVersion)
			{
				var currStepCount = ri.ftue.Versioning.NumSteps[data.client__ftueVersion];
				var progress = data.ftue_progress;
				// Example: if the stored version has 10 steps, progress 10 counts as finished and
				// is migrated to the new version's full count, while progress 7 resets the
				// account.
				if (progress >= currStepCount)
				{
					RiDebug.LogWarningFormat("Migrating from previous ftue. User had previously completed version {0}, newest version is {1}. Completing new version", data.client__ftueVersion, CurrentFtueVersion);
					var newStepCount = ri.ftue.Versioning.NumSteps[CurrentFtueVersion];
					// Local progress is set right after the request is sent. The version number
					// changes only once the progress update calls back.
					UpdateFtueProgress.Send(OnFtueProgressUpdated, 0, newStepCount);
					data.ftue_progress = newStepCount;
				}
				else
				{
					RiDebug.LogWarningFormat("Migrating from previous ftue. User was previously in the middle version {0}, newest version is {1}. Reseting account.", data.client__ftueVersion, CurrentFtueVersion);
					// Listening starts just before the reset is sent and stops in OnAccountReset,
					// so only this path reacts to the reset reply.
					m_listener.ListenForEvent(EGameEvents.Network_GotResetAccount, OnAccountReset);
					ResetAccount.Send();
				}
			}
			else
			{
				Services.Get<CountlyService>().SendResourcesCheckingFinish("profile");
				ChangeState(TaskState.Completed);
			}
		}

		void OnFtueProgressUpdated()
		{
			Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().data.client__ftueVersion = CurrentFtueVersion;
			SetUserProfileData.Send(new SetUserProfileData.ftueVersion { client__ftueVersion = CurrentFtueVersion }, OnVersionSet);
		}
		
		EventResult OnAccountReset(object evtData)
		{
			m_listener.StopListeningForEvent(EGameEvents.Network_GotResetAccount);
			LocalSavedGarageData.DeleteAllLocalData();
			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_RestartInit, null);
			return null;
		}

		/// <summary>
		/// Completes whether or not the version update succeeded.
		/// </summary>
		void OnVersionSet(bool sucess)
		{
			Services.Get<CountlyService>().SendResourcesCheckingFinish("profile");
			ChangeState(TaskState.Completed);
		}

		private void RestartInit()
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_RestartInit, null);
		}
	}
}
