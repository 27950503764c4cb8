/*
 * Drives the lobby game state: it creates one TaskManager state value per ETask entry, registers
 * UI tasks against masks of those states, and switches between them in response to EventManager
 * events. The constructor builds states, then tasks, then listeners, and only then picks the first
 * screen from FTUE progress, game mode and matchmaking type. ChangeTask keeps a back stack in
 * previousTask that OnBackToPreviousTask pops, and OnBackButtonClicked routes the back button by
 * the current state. Connection failures, version mismatches and engine restarts end in popups or
 * a move to another GameState. A one-shot chain of listeners claims pending gacha gifts.
 */
using ELNONEX.UI;
using UnityEngine;
using ELNONEX.UI.Tasks;
using ELNONEX.RB.Data;
using System.Collections.Generic;
using ELNONEX.Tasks;
using ELNONEX.HTTPRequests;
using LobbyStatus = CreateMatchService.LobbyStatus;
using System;
using ELNONEX.Event;
using ELNONEX.Networking.Realtime;
using ELNONEX.Networking.Client;
using ri.Data;
using ELNONEX.Countly;
using ELNONEX.RB;
using UnityEngine.Purchasing.Security;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.StateManagement
{
	public class LobbyState : GameState
	{
		/// <summary>
		/// Each entry indexes TASKS, so the order of entries decides which TaskManager state value
		/// belongs to which screen; MAX is not a screen but the entry count used to size TASKS.
		/// </summary>
		public enum ETask
		{
			FIRST_LOADING,
			CONNECT_TO_MATCH,
			EMPTY_UI,
			LobbyUI,
			RANKINGS,
			MATCH_SELECTION_UI,
			CAREER_MODE,
			TRAINING_SELECTION,
			GARAGE,
			SETTING,
			FTUE_DIRECTION,
			FTUE_TRAINING_MATCH,
			STORE,
			SOCIAL,
			LEVELUP,
			CREATE_MATCH,
			MATCH_LOADING,
			GACHA_PLATFORM,
			ACHIEVEMENT,
			TOURNAMENT,
			SHARECODE,
			JOINMATCH,
			TOURNAMENT_CAR_PLATFORM,
			TOURNAMENT_LEVEL_UP,
			PLAY_GAME_UI,
			MINI_GAME_SELECT_UI,
			CAR_UPGRADE_UI,
			CHEST_OPENING,
			WAGER_MATCH_SELECT_UI,
			MAX
		}

		ELNONEX.UI.Lobby3DBackground m_3dBackground;
		ELNONEX.UI.LobbyCarVisualizer m_carVisualizer;

		private GameObject m_simpleLoadingObj;

		/// <summary>
		/// Seconds the FIRST_LOADING task lasts before Update moves on to EMPTY_UI.
		/// </summary>
		float m_stableTimer = 3f;
		/// <summary>
		/// Seconds into FIRST_LOADING before Update turns the UI event system on;
		/// m_isEnableEventSystem makes this happen at most once.
		/// </summary>
		float m_enableEventSystemTimer = 0.5f;

		bool m_isEnableEventSystem;

		/// <summary>
		/// State values returned by TaskManager.CreateState, indexed by (int)ETask; InitStates must
		/// fill it before anything reads it.
		/// </summary>
		private long[] TASKS;
		/// <summary>
		/// State value of the task last entered; it starts at 0, so the first ChangeTask pushes 0
		/// as the bottom of previousTask.
		/// </summary>
		long currentTask;

		LobbyPreActionCtrl m_preActionsCtrl;

		/// <summary>
		/// Back stack of state values. ChangeTask(ETask) pushes the state being left,
		/// OnBackToPreviousTask pops it, and entering LobbyUI trims it back to its first entry.
		/// </summary>
		List<long> previousTask = new List<long>();

		/// <summary>
		/// Set once the quit confirmation popup has loaded; while it is non-null, another back
		/// press on LobbyUI does not open a second dialog.
		/// </summary>
		GameObject m_quitGameDialog;

		public LobbyState(StateManager stateMgr)
			: base(stateMgr)
		{
			// The constructor switches the cubemap, refreshes analytics data, then sets up states,
			// tasks and listeners in that order, because InitTasks and every handler read TASKS.
			Services.Get<CubemapService>().SwitchToGarageCubemap();

			Services.Get<CountlyService>().UpdateBaseCustomData();


			InitStates();
			InitTasks();
			InitEvents();
			InitResetCam();
			m_preActionsCtrl = new LobbyPreActionCtrl();

			// Turns the HTTP manager off and the TCP manager on through events rather than direct
			// calls.
			Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_HTTPManager_SetActive, false);
			Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_TCPManager_SetActive, true);



			// Clears the group-match and local car sync flags so nothing from a previous match
			// carries into the lobby.
			Services.Get<NetworkDataManager>().IsGroupMatch = false;
			BulletUtils.IsLocalCarSync = false;
			Services.Get<FriendsService>().Initial();
			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_OnInit, null);

			//ReturnToPage
			Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReturnToShareCode, null);

			//Hide loading Window
			MainUiManager.Instance.HideLoadingWindow();

			// Picks the first screen. FTUE always starts on LobbyUI; otherwise a non-Normal game
			// mode and the Normal mode each have their own branches below.
			if (FtueStatus.ShouldStart())
			{
				ChangeTask(ETask.LobbyUI);
			}
			else
			{
				if (Services.Get<NetworkDataManager>().GameMode != GameMode.Normal)
				{
					// Career mode returns to LobbyUI and runs the pre-actions.
					if (Services.Get<CareerModeService>().IsCareerMode())
					{
						ChangeTask(ETask.LobbyUI);
						CheckPreAction();
					}
					else if (Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_1 || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_2 || Services.Get<NetworkDataManager>().GameMode == GameMode.CoinGame_3)
					{
						ChangeTask(ETask.LobbyUI);
						if (Services.Get<AchievementService>().CheckAchievementClaimable("ach_1"))
						{
							CheckPreAction();
						}

					}
					else if (Services.Get<NewsCenterServices>().IsNeedJoinRoom)
					{
						ChangeTask(ETask.LobbyUI);
					}
					else
					{
						// Any other non-Normal mode that needs no room join reopens training
						// selection.
						ChangeTask(ETask.TRAINING_SELECTION);
					}
				}
				else
				{ 
					// An EVENT matchmaking type with a live tournament id reopens the tournament
					// screen, unless the player has not seen the achievement FTUE and has
					// claimable achievements; then the lobby and its pre-actions come first.
					if (
						Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.EVENT
						&& Services.Get<TournamentService>().GetCurrentId() > 0)
					{
						if (Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementFTUE || Services.Get<AchievementService>().CheckAllAchievementClaimable().Count <= 0)
						{
							// The "VIRTUAL_BUTTON_CLICK" marker makes OnTournamentClick skip the
							// tournament analytics call, since the player did not press anything.
							OnTournamentClick("VIRTUAL_BUTTON_CLICK");
						}
						else
						{
							ChangeTask(ETask.LobbyUI);
							CheckPreAction();
						}
					}
					else
					{
						ChangeTask(ETask.LobbyUI);
						CheckPreAction();
					}
					
				}
			}

			MainUiManager.Instance.ResetUISystem();

            // Input stays off while FTUE is at step 0 or an FtueTask is waiting on a stand-by
            // step; otherwise it is turned on now.
            if ((FtueStatus.ShouldStart() && FtueStatus.GetProgress() == 0) ||
            (TaskManager.GetTask<FtueTask>() != null && TaskManager.GetTask<FtueTask>().StandByStep != FtueTask.FtueStep.None))
            {
                MainUiManager.Instance.DeactiveEventSystem();
            }
            else
            {
                MainUiManager.Instance.ActiveEventSystem();
            }

            SoundManager.Instance.ResetVolume();

            VoiceManager.Instance.LeaveChannel();
			// A nonzero ReferredBy id has its profile requested.
			if (Services.Get<PlayerManager>().GetLocalPlayer().ReferredBy != 0)
			{
				Services.Get<PlayerManager>().UpdateProfile(Services.Get<PlayerManager>().GetLocalPlayer().ReferredBy);
			}

			Services.Get<EventManager>().UnlockGateForButtonAction();

			// The gift list reply is only handled outside FTUE, though the request at the next
			// line is sent in both cases.
			if (!FtueStatus.ShouldStart())
			{
				ListenForEvent(EGameEvents.Network_GotGiftList, OnGotPendingGiftList);
			}
			GiftList.Send(string.Empty);

			Services.Get<GameVehicleManager>().StartPreloadCars();
		}

		/// <summary>
		/// Stops pinging and pre-actions, hides matchmaking UI, clears preloaded UI and resources
		/// and stops car preloading before the base cleanup.
		/// </summary>
		public override void Destroy()
		{
			Services.Get<PingService>().StopRepeatedPing();

			if (m_preActionsCtrl != null)
				m_preActionsCtrl.Destroy();

			MainUiManager.Instance.HideMatchSearchUI();
			MainUiManager.Instance.ClearPreloadUI();

			Services.Get<ResourceManager>().ClearLoading();
			Services.Get<ResourceManager>().Clear();
			Services.Get<GameVehicleManager>().StopPreloadCars();
			base.Destroy();
		}

		/// <summary>
		/// Any repeated ping is stopped before a new one is started for the current ping server
		/// address; with no address, pinging stays off.
		/// </summary>
		public override void Init()
		{
			Services.Get<PingService>().StopRepeatedPing();
			string address = Services.Get<CreateMatchService>().GetCurrentPingServerAddress();
			if (!string.IsNullOrEmpty(address))
			{
				// The second argument is passed to the ping service as given.
				Services.Get<PingService>().StartRepeatingPing(address, 5);
			}

			SoundManager.Instance.StopAllSfx();

			// The lobby is never entered as a spectator, so the flag is cleared on each Init.
			Services.Get<NetworkDataManager>().IsSpectator = false;
		}

		/// <summary>
		/// Only the FIRST_LOADING task has timed behaviour: after 0.5 s the event system is enabled
		/// once (skipped during FTUE), and after 3 s the first-loading flag is cleared and EMPTY_UI
		/// is entered.
		/// </summary>
		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);

			// The timers count down by Time.deltaTime rather than the deltaTime argument.
			if (TaskManager.CurrentState == TASKS[(int)ETask.FIRST_LOADING])
			{
				m_stableTimer -= Time.deltaTime;
				if (m_stableTimer <= 0)
				{
					Services.Get<MainGameDataManager>().m_needFirstLoading = false;

					ChangeTask(ETask.EMPTY_UI);
				}

				m_enableEventSystemTimer -= Time.deltaTime;
				if (m_enableEventSystemTimer <= 0 && !m_isEnableEventSystem)
				{
                    if(!FtueStatus.ShouldStart())
                       MainUiManager.Instance.ActiveEventSystem();
                    m_isEnableEventSystem = true;
				}
			}
		}

		/// <summary>
		/// Creates one TaskManager state value for each ETask entry before MAX.
		/// </summary>
		void InitStates()
		{
			TASKS = new long[(int)ETask.MAX];
			for (int i = 0; i < (int)ETask.MAX; i++)
				TASKS[i] = TaskManager.CreateState();
		}

		/// <summary>
		/// Registers every lobby task with the set of states it runs in. TrainingModeTask and
		/// MatchLoadingTask run in all states; FtueTask is added while any FTUE, practice gift or
		/// "ach_1" condition holds or FTUE progress is below 4.
		/// </summary>
		void InitTasks()
		{
			if (FtueStatus.ShouldStart() ||
					!Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementFTUE ||
					Services.Get<GarageService>().HasPracticeGift() ||
					Services.Get<AchievementService>().CheckAchievementClaimable("ach_1") ||
					FtueStatus.GetProgress() < 4)
			{
				TaskManager.AddTask(new FtueTask(), TaskManager.AllStates());
			}

			TaskManager.AddTask(new TrainingModeTask(), TaskManager.AllStates());

			// The lobby screens are only registered once FTUE progress is past 0. At progress 0,
			// only the FTUE, training and match loading tasks exist.
			if (FtueStatus.GetProgress() != 0)
			{
				// The HUD runs on almost every menu state but not on loading, FTUE, gacha-less
				// platform or chest-opening states.
				TaskManager.AddTask(new MainHudTask(), GetActiveStates(
													ETask.LobbyUI, ETask.GARAGE, ETask.TRAINING_SELECTION,  ETask.LEVELUP,
													ETask.GACHA_PLATFORM, ETask.ACHIEVEMENT, ETask.RANKINGS, ETask.SOCIAL, ETask.STORE, ETask.CAREER_MODE, ETask.CREATE_MATCH,
					ETask.TOURNAMENT, ETask.SETTING, ETask.JOINMATCH, ETask.SHARECODE, ETask.TOURNAMENT_LEVEL_UP, ETask.PLAY_GAME_UI,
													ETask.MINI_GAME_SELECT_UI, ETask.CAR_UPGRADE_UI,ETask.WAGER_MATCH_SELECT_UI));
				
				
				
				TaskManager.AddTask(new LobbyUITask(), GetActiveStates(ETask.LobbyUI, ETask.LEVELUP));
				TaskManager.AddTask(new LobbyChestTask(), GetActiveStates(ETask.LobbyUI, ETask.LEVELUP));
				TaskManager.AddTask(new RankingsUITask(), GetActiveStates(ETask.RANKINGS));
				TaskManager.AddTask(new TrainingSelectionTask(), GetActiveStates(ETask.TRAINING_SELECTION));
				TaskManager.AddTask(new ShoppingUiTask(), GetActiveStates(ETask.STORE));
				TaskManager.AddTask(new SettingScreenTask(), GetActiveStates(ETask.SETTING));
				TaskManager.AddTask(new SocialUITask(), GetActiveStates(ETask.SOCIAL));
				TaskManager.AddTask(new LevelUpUITask(), GetActiveStates(ETask.LEVELUP, ETask.TOURNAMENT_LEVEL_UP));
				TaskManager.AddTask(new CreateMatchUiTask(), GetActiveStates(ETask.CREATE_MATCH));
				TaskManager.AddTask(new VehicleShowPlatformTask(), GetActiveStates(ETask.LobbyUI, ETask.GARAGE,ETask.GACHA_PLATFORM, ETask.TOURNAMENT_CAR_PLATFORM, ETask.LEVELUP,ETask.CAR_UPGRADE_UI,ETask.CHEST_OPENING));
				TaskManager.AddTask(new GarageLeftSideBarTask(), GetActiveStates(ETask.GARAGE));
				TaskManager.AddTask(new GarageBottomBarTask(), GetActiveStates(ETask.GARAGE));
				TaskManager.AddTask(new MainRankTask(), GetActiveStates(ETask.LobbyUI, ETask.LEVELUP, ETask.TOURNAMENT, ETask.TOURNAMENT_LEVEL_UP));
				TaskManager.AddTask(new AchievementsTask(), GetActiveStates(ETask.ACHIEVEMENT));
				TaskManager.AddTask(new TournamentUiTask(), GetActiveStates(ETask.TOURNAMENT, ETask.TOURNAMENT_LEVEL_UP));
				TaskManager.AddTask(new ShareCodeTask(), GetActiveStates(ETask.SHARECODE));
				TaskManager.AddTask(new JoinMatchTask(), GetActiveStates(ETask.JOINMATCH));
				TaskManager.AddTask(new MusicWaveUITask(), GetActiveStates(ETask.LobbyUI, ETask.LEVELUP));
				TaskManager.AddTask(new PlayGameUITask(), GetActiveStates(ETask.PLAY_GAME_UI));
				TaskManager.AddTask(new MiniGameSelectUiTask(), GetActiveStates(ETask.MINI_GAME_SELECT_UI));
				TaskManager.AddTask(new CarUpgradeUITask(), GetActiveStates(ETask.CAR_UPGRADE_UI));
				TaskManager.AddTask(new ChestAnimationTask(), GetActiveStates(ETask.CHEST_OPENING));
				TaskManager.AddTask(new WagerMatchSelectUiTask(), GetActiveStates(ETask.WAGER_MATCH_SELECT_UI));

			}

			TaskManager.AddTask(new MatchLoadingTask(), TaskManager.AllStates());
		}

		/// <summary>
		/// Subscribes handlers for the lifetime of the state. Pre-action completion, gift list,
		/// claim gift and inventory events are subscribed elsewhere, only when needed.
		/// </summary>
		void InitEvents()
		{
			ListenForEvent(EGameEvents.FTUE_CHECK_CAN_START_ACHIEVEMENT_FTUE, OnCheckCanStartAchievementFTUE);
			ListenForEvent(EGameEvents.FTUE_END_NEXT_ACHIEVEMENT_FTUE, OnEndNextAchievementFtue);

			ListenForEvent(EGameEvents.Engine_Restart, OnEngineRestart);
			ListenForEvent(EGameEvents.ConnectionFailed, OnConnectFailed);
			ListenForEvent(EGameEvents.MessageVersionMismatch, OnVersionMismatch);
			ListenForEvent(EGameEvents.Challenge_CancelPrivateMatch, OnCancelPrivateMatch);
			ListenForEvent(EGameEvents.NetworkClient_SetupMatchInfo, OnSetupMatchInfo);

			ListenForEvent(EGameEvents.Lobby_LeaderboardsClicked, OnLeaderboardsClicked);
			ListenForEvent(EGameEvents.Lobby_RankingsUiBackButtonClicked, OnRankingUiBackButtonClicked);
			ListenForEvent(EGameEvents.Lobby_CareerModeClicked, OnCareerModeClicked);
			ListenForEvent(EGameEvents.Lobby_DirectBackToLobby, OnDirectBackToLobby);
			ListenForEvent(EGameEvents.Lobby_MatchDetailsUiBackButtonClicked, OnMatchDetailsUiBackButtonClicked);
			ListenForEvent(EGameEvents.Lobby_CreateMatchClicked, OnCreateMatchClicked);
			ListenForEvent(EGameEvents.Lobby_GetCurrentState, OnGetCurrentState);
			ListenForEvent(EGameEvents.Lobby_ChangeUITask, ChangeUITask);

			ListenForEvent(EGameEvents.UI_HUD_TrainingPressed, OnTrainingSelectionClicked);
			ListenForEvent(EGameEvents.UI_HUD_BackPressed, OnBackButtonClicked);
			ListenForEvent(EGameEvents.UI_HUD_GaragePressed, OnGarageClicked);
			ListenForEvent(EGameEvents.UI_HUD_ProfilePressed, OnUserProfileClicked);
			ListenForEvent(EGameEvents.UI_HUD_SettingsPressed, OnSettingClicked);
			ListenForEvent(EGameEvents.UI_HUD_ChatPressed, OnSocialChatClicked);
			ListenForEvent(EGameEvents.UI_HUD_FriendsButtonClicked, OnSocialFriendClicked);

			ListenForEvent(EGameEvents.UI_HUD_CurrencyCoinPressed, OnStoreCoinClicked);
			ListenForEvent(EGameEvents.UI_HUD_CurrencyGoldPressed, OnStoreGoldClicked);
			ListenForEvent(EGameEvents.UI_HUD_ShopCratesPressed, OnStoreCratesClicked);

			ListenForEvent(EGameEvents.UI_HUD_AchievementPressed, OnAchievementRewardClicked);
			ListenForEvent(EGameEvents.UI_HUD_CustomMatchPressed, OnCustomMatchClicked);

			ListenForEvent(EGameEvents.Lobby_FtueDirectionStarted, OnFtueDirectionStarted);
			ListenForEvent(EGameEvents.Lobby_FtueTrainingMatchEntered, OnFtueTrainingMatchEntered);

			ListenForEvent(EGameEvents.Lobby_MainUIClicked, OnLobbyUIClicked);
			ListenForEvent(EGameEvents.Lobby_EnterCreateMatch, OnEnterCreateMatch);
			ListenForEvent(EGameEvents.Lobby_BackToPreviousTask, OnBackToPreviousTask);
			ListenForEvent(EGameEvents.Lobby_SocialFriendClicked, OnSocialFriendClicked);
			ListenForEvent(EGameEvents.Lobby_SocialProfileClicked, OnSocialProfileClicked);

			ListenForEvent(EGameEvents.UI_Gacha_ChangeToPlatform, OnGachaTranstoPlatform);

			ListenForEvent(EGameEvents.VehiclePlatform_OnConfirmFinish, OnVehicleConfirmFinish);


			ListenForEvent(EGameEvents.CreateMatch_InviteeJoinedRoom, OnInviteeJoinedRoom);

			ListenForEvent(EGameEvents.MainGame_CheckLaunchURL, OnCheckLaunchUrl);
			ListenForEvent(EGameEvents.UI_Lobby_TournamentClicked, OnTournamentClick);
			ListenForEvent(EGameEvents.UI_Tournament_OnAnimationClose, OnLobbyUIClicked);
			ListenForEvent(EGameEvents.Lobby_ShareCodeClicked, OnShareCodeClicked);

			ListenForEvent(EGameEvents.RTA_MatchMaking_Started, OnMatckMakingStarted);
			ListenForEvent(EGameEvents.RTA_MatchMaking_Canceled, OnMatchMakingCanceled);
			ListenForEvent(EGameEvents.UI_Garage_OnCarUpgradeButtonClicked, OnCarUpgradeButtonClicked);
			ListenForEvent(EGameEvents.ChestAnimation_PodiumRotateEnd, OnChestAnimationStart);
			ListenForEvent(EGameEvents.ChestAnimation_Finish, OnChestAnimationFinish);
			// A socket reconnect is treated like an app resume, so both re-check a pending
			// matchmaking queue.
			ListenForEvent(EGameEvents.APP_RESUMED, OnAppResumed);
			ListenForEvent(EGameEvents.Socket_Connected, OnAppResumed);
		}

		/// <summary>
		/// Raises the achievement FTUE start only when no popup is showing, the current task is
		/// LobbyUI and no practice gift is pending; in any other case nothing happens.
		/// </summary>
		EventResult OnCheckCanStartAchievementFTUE(object eventData)
		{
			if (PopupManager.Instance.IsShowing())
			{
				return null;
			}
			if (currentTask != TASKS[(int)ETask.LobbyUI])
			{
				return null;
			}
			if (Services.Get<GarageService>().HasPracticeGift())
			{
				return null;
			}
			Services.Get<EventManager>().SendEvent(EGameEvents.FTUE_START_ACHIEVEMENT_FTUE, null);
			return null;
		}

		EventResult OnEndNextAchievementFtue(object eventData)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_CanShowFtueChest, true);
			return null;
		}

		/// <summary>
		/// Skips pre-actions while the announcement window is the current window. Otherwise the
		/// done listener is added once and m_preActionsCtrl runs its checks; OnPreActionCtrlDone
		/// handles the end.
		/// </summary>
		void CheckPreAction()
		{
			if (PopupManager.Instance.GetCurrentWindowName().Contains("AnnouncementUI(Clone)")) return;

			if (!IsListeningForEvent(EGameEvents.Lobby_PreActionCtrlDone))
				ListenForEvent(EGameEvents.Lobby_PreActionCtrlDone, OnPreActionCtrlDone);
			m_preActionsCtrl.CheckAction();
		}

		/// <summary>
		/// Hides the loading overlay, removes its own listener so each CheckPreAction round is
		/// answered once, and returns to LobbyUI if a pre-action left another task active.
		/// </summary>
		EventResult OnPreActionCtrlDone(object evtData)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowLoading, false);

			StopListenForEvent(EGameEvents.Lobby_PreActionCtrlDone);

			if (TaskManager.CurrentState != TASKS[(int)ETask.LobbyUI])
			{
				ChangeTask(ETask.LobbyUI);
			}

			return null;
		}

		/// <summary>
		/// Tears down popups, pooled chat objects, HTTP, realtime, ping and dedicated connections,
		/// car preloading and all timers before switching to InitLoadingState, so none of them
		/// outlive the lobby.
		/// </summary>
		EventResult OnEngineRestart(object data)
		{
			MainUiManager.Instance.HideScDebugUI();
			Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_StopSendingPlayersPosition);
			PopupManager.Instance.DestroyAllBasePage();
			PopupManager.Instance.DestroyAllPopups();
			PopupManager.Instance.DestroyAllWindows();

			GameObject chatObj = GameObject.Find("[ObjectPool] - ChatMessage.prefab");

			if (null != chatObj)
				UnityEngine.Object.DestroyImmediate(chatObj);

			GameObject chatObj2 = GameObject.Find("ChatMessage.prefab1");
			if (null != chatObj2)
				UnityEngine.Object.DestroyImmediate(chatObj2);

			Services.Get<HttpRequestManager>().Reset();
			// Each of these three services is only touched when it is registered.
			if (Services.Has<RTAService>()) 
				Services.Get<RTAService>().Disconnect(true);
			if (Services.Has<PingService>()) 
				Services.Get<PingService>().StopRepeatedPing();
			if (Services.Has<DedicatedClient>()) 
				Services.Get<DedicatedClient>().Disconnect();
			Services.Get<GameVehicleManager>().StopPreloadCars();
			Services.Get<TimerManager>().RemoveAll();
			StateManager.ChangeState(new InitLoadingState(StateManager));
			return null;
		}

		/// <summary>
		/// Shows a time-out popup whose right button restarts from PreloadLobbyState.
		/// </summary>
		EventResult OnMatchMakingTimout(object data)
		{
			RiDebug.Log("OnMatchMakingTimout start");
			PopupManager.Instance.LoadDialoguePopup((p_popup) =>
			{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize("MainMenu.MatchTimeOutTitle"));
				p_popup.SetBodyText(LocalizationManager.Localize("MainMenu.MatchTimeOutContent"));
				p_popup.SetRightButtonCallback(() =>
				{
					StateManager.ChangeState(new PreloadLobbyState(StateManager));
				});
			}, false);

			return null;
		}
		EventResult OnConnectFailed(object data)
		{
			// The event data must be a LiteNetLib DisconnectReason. The entry fee is refunded
			// before any case is handled, so every reason returns the coins.
			LiteNetLib.DisconnectReason reason = (LiteNetLib.DisconnectReason)data;
			ConnectFailedReturnCoin();

			bool isEngineRestart = false;
			string serverMsg = "Connecting to server failed! " + reason.ToString();
			CountlyNative.SendException(string.Format("[OnConnectFailed in Lobby State] " + serverMsg));

			switch (reason)
			{
				// A remote close counts as being in a room when the match is not a group match and
				// HUMANS_ONLY is above 0. A pending challenge outside a room is cleared and its
				// invite cancelled, then the player is sent to LobbyUI with a cancellation popup.
				case LiteNetLib.DisconnectReason.RemoteConnectionClose:
					bool isInRoom = false;

					var networkDataManager = Services.Get<NetworkDataManager>();
					if (networkDataManager != null)
					{
						if (!networkDataManager.IsGroupMatch && networkDataManager.HUMANS_ONLY > 0)
						{
							isInRoom = true;
						}
					}

					if (!isInRoom && networkDataManager.IsChallengeInto)
					{
						networkDataManager.IsChallengeInto = false;
						Services.Get<EventManager>().SendEvent(EGameEvents.CreateMatch_CancelInviteCall);
					}

					ChangeTask(ETask.LobbyUI);
					PopupManager.Instance.LoadDialoguePopup((p_popup) =>
					{
						p_popup.transform.SetAsLastSibling();
						p_popup.SetTitleText(LocalizationManager.Localize("MainMenu.matchCanceledTitle"));
						p_popup.SetBodyText(LocalizationManager.Localize("MainMenu.matchCanceled"));
					}, false);

					break;

				// A locally requested disconnect gets no popup and no task change.
				case LiteNetLib.DisconnectReason.DisconnectCalled:
					break;

				// Any other reason first leaves MATCH_LOADING, then shows a network error popup
				// whose button sends MainGame_PreloadFinish.
				default:
					BeforeEngineRestart();
					ShowErrorPopup(LocalizationManager.Localize("MainMenu.NetworkConnectionError")
						, (() =>
						{
							Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_PreloadFinish);
						})
						, LocalizationManager.Localize("MainMenu.TryAgainButton"));
					break;
			}

			// The dedicated client is replaced by a new instance for the next connection attempt,
			// whatever the reason.
			Services.Reset<DedicatedClient>();
			Services.Set<DedicatedClient>(new DedicatedClient());
			MainUiManager.Instance.HideLoadingWindow();

      // isEngineRestart is set to false above and not changed, so the loading overlay and init
      // loading screen are hidden in each case.
      if (!isEngineRestart)
       {
         Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowLoading, false);
         MainUiManager.Instance.ShowInitLoadingScreen(false);
       }
			return null;
		}

		/// <summary>
		/// A null title falls back to the localized network error title. OnConnectFailed passes its
		/// localized try-again text in this title slot.
		/// </summary>
		void ShowErrorPopup(string errorMessage, UIEventListener.VoidDelegate p_cb, string title = null)
		{
			if (title == null)
				title = LocalizationManager.Localize("MainMenu.networkConnectionErrorTitle");

			PopupManager.Instance.LoadDialoguePopup((p_popup) =>
			{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(title);
				p_popup.SetBodyText(errorMessage);
				p_popup.SetRightButtonCallback(p_cb);
			}, false);
		}

		/// <summary>
		/// Returns MainGameDataManager.EntryFee to the local player's coins, tagged "purchase" and
		/// "entryFee".
		/// </summary>
		void ConnectFailedReturnCoin()
		{
			Services.Get<PlayerManager>().GetLocalPlayer().AddCoin(Services.Get<MainGameDataManager>().EntryFee, "purchase", "entryFee", true);
		}

		/// <summary>
		/// Refunds the entry fee and stops listening for further mismatches, so only the first one
		/// shows a popup. The event data is the server's protocol number, shown beside the client
		/// value 60. The button restarts from PreloadLobbyState.
		/// </summary>
		EventResult OnVersionMismatch(object data)
		{
			ConnectFailedReturnCoin();
			m_eventListener.StopListeningForEvent(EGameEvents.MessageVersionMismatch);

			string errorMessage = string.Format(
							@"Connecting to server failed! Version Mismatch. Client messaging protocol {0} does not match server {1}. Make sure you are running the latest build.",
							60,
							(int)data
							);

			PopupManager.Instance.LoadDialoguePopup((p_popup) =>
			{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize("MainMenu.networkConnectionErrorTitle"));
				p_popup.SetBodyText(errorMessage);
				p_popup.SetRightButtonCallback(() =>
				{
					StateManager.ChangeState(new PreloadLobbyState(StateManager));
				});
			}, false);

			return null;
		}

		/// <summary>
		/// Does nothing when the "CameraCanvas" object or its Camera is missing. Otherwise it hands
		/// three field-of-view setters (60, 65 and 75) to ScaleCam.CamScaleAction, which decides
		/// which one runs.
		/// </summary>
		void InitResetCam()
		{
			GameObject camBg = GameObject.Find("CameraCanvas");
			if (camBg == null) return;
			Camera cam = camBg.GetComponent<Camera>();
			if (cam == null) return;

			Tools.ScaleCam.CamScaleAction(()=> 
			{
				cam.fieldOfView = 60f;
			}, () =>
			{
				cam.fieldOfView = 65f;
			}, () =>
			{
				cam.fieldOfView = 75f;
			});
		}

		EventResult OnLeaderboardsClicked(object data)
		{
			ChangeTask(ETask.RANKINGS);
			return null;
		}

		/// <summary>
		/// Rankings back is plain back navigation through the previousTask stack.
		/// </summary>
		EventResult OnRankingUiBackButtonClicked(object data)
		{
			OnBackToPreviousTask(data);
			return null;
		}

		EventResult OnCareerModeClicked(object data)
		{
			ChangeTask(ETask.CAREER_MODE);
			return null;
		}

		/// <summary>
		/// Unlike the match-details back handler below, this one also runs the pre-actions on
		/// arrival.
		/// </summary>
		EventResult OnDirectBackToLobby(object data)
		{
			ChangeTask(ETask.LobbyUI);
			CheckPreAction();
			return null;
		}
		EventResult OnMatchDetailsUiBackButtonClicked(object data)
		{
			ChangeTask(ETask.LobbyUI);
			return null;
		}

		/// <summary>
		/// The event data must be an ETask value; it goes through ChangeTask, so the back stack
		/// applies.
		/// </summary>
		EventResult ChangeUITask(object data)
		{
			ETask etask = (ETask)data;
			ChangeTask(etask);
			return null;
		}

		/// <summary>
		/// Looks up the ETask index whose state equals TaskManager.CurrentState and returns it in
		/// the EventResult; with no match the result is null.
		/// </summary>
		EventResult OnGetCurrentState(object data)
		{
			for (int i = 0; i < TASKS.Length; ++i)
			{
				if (TaskManager.CurrentState == TASKS[i])
					return new EventResult(true, (ETask)i);
			}
			return null;
		}

		/// <summary>
		/// The training analytics event is sent on each press, even when a player-in-match popup
		/// then stops it. A second press while already on training selection starts training
		/// instead of re-entering the screen.
		/// </summary>
		EventResult OnTrainingSelectionClicked(object data)
		{
			Services.Get<CountlyService>().SendTraining();
			if (Services.Get<CreateMatchService>().IsPopupPlayerInMatch())
				return null;

			if (TaskManager.CurrentState == TASKS[(int)ETask.TRAINING_SELECTION])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_TrainingSelection_StarTraining);
			}
			else
			{
				ChangeTask(ETask.TRAINING_SELECTION);
			}
			return null;
		}
		/// <summary>
		/// The back button is routed by the current state: some screens receive their own back
		/// event, others change task directly, GACHA_PLATFORM and EMPTY_UI ignore it, and any state
		/// not listed returns to LobbyUI with its pre-actions.
		/// </summary>
		EventResult OnBackButtonClicked(object data)
		{
			if (TaskManager.CurrentState == TASKS[(int)ETask.SOCIAL])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_BackButton_Clicked);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.LobbyUI])
			{
				// On LobbyUI, back asks to quit. The right button calls Application.Quit.
				if (null == m_quitGameDialog)
				{
					PopupManager.Instance.LoadDialoguePopup((p_popup) =>
					{
						m_quitGameDialog = p_popup.gameObject;
						p_popup.transform.SetAsLastSibling();
						p_popup.SetTitleText(LocalizationManager.Localize("MainMenu.QuitConfirmation.Title"));
						string exitBody = string.Format(LocalizationManager.Localize("MainMenu.QuitConfirmation.Body"), Application.productName);
						p_popup.SetBodyText(exitBody);
						p_popup.SetButtonCount(2);
						p_popup.SetRightButtonCallback(() =>
						{
							Application.Quit();
						});
					}, false);
				}
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.STORE])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowLoading, false);
				// A store opened straight from the start of the stack (top entry 0) goes to
				// LobbyUI, because popping would reach state 0; otherwise it pops back to the
				// previous screen.
				if (previousTask.Count > 0 && previousTask[previousTask.Count-1] == 0)
				{
					ChangeTask(ETask.LobbyUI);
				}
				else
				{
					OnBackToPreviousTask(null);
				}
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.SETTING])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.SettingClickedBackButton);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.RANKINGS])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Rankings_BackButton_Clicked);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.GACHA_PLATFORM]
				|| TaskManager.CurrentState == TASKS[(int)ETask.EMPTY_UI])
			{

			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.GARAGE])
			{
				ChangeTask(ETask.LobbyUI);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.CREATE_MATCH])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_CreateMatch_BackButton_Clicked);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.LEVELUP])
			{
				// Leaving a level-up screen records the current level as seen before moving on;
				// TOURNAMENT_LEVEL_UP returns to TOURNAMENT instead of the lobby.
				Services.Get<PlayerManager>().GetLocalPlayer().UpdateLastLevel();
				ChangeTask(ETask.LobbyUI);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.ACHIEVEMENT])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Achievement_BackButton_Clicked);
				CheckPreAction();
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.TOURNAMENT])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_Tournament_MercButton_Clicked);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.JOINMATCH])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_JoinMatch_BackButton_Clicked);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.SHARECODE])
			{
				Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShareCode_BackButton_Clicked);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.TOURNAMENT_LEVEL_UP])
			{
				Services.Get<PlayerManager>().GetLocalPlayer().UpdateLastLevel();
				ChangeTask(ETask.TOURNAMENT);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.MINI_GAME_SELECT_UI])
			{
				ChangeTask(ETask.PLAY_GAME_UI);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.WAGER_MATCH_SELECT_UI])
			{
				ChangeTask(ETask.PLAY_GAME_UI);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.MATCH_LOADING])
			{
				// During MATCH_LOADING, back only shows a skip popup and does not leave the task.
				PopupManager.Instance.LoadDialoguePopup((p_popup) =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("Button.Skip"));
					p_popup.SetBodyText(LocalizationManager.Localize("Popup.SkipChestAnimation"));
				}, false);
			}
			else if (TaskManager.CurrentState == TASKS[(int)ETask.CAR_UPGRADE_UI])
			{
				// Both events are sent before either answer is read, and both answers must carry a
				// bool Response. The dedicated-car answer wins over the tournament answer, and
				// with neither the player returns to GARAGE.
				EventResult dedicatedCarBack = Services.Get<EventManager>().SendEvent(EGameEvents.UI_DedicatedCar_Back);
				EventResult tournamentBack = Services.Get<EventManager>().SendEvent(EGameEvents.UI_Tournament_BackToPlatform);
				if ((bool)dedicatedCarBack.Response)
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.UI_Garage_DedicatedCar_BackToPlatform);
				}
				else if ((bool)tournamentBack.Response)
				{
					Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_BackToPlatform, false);
				}
				else
				{
					ChangeTask(ETask.GARAGE);
				}
			}
			else
			{
				ChangeTask(ETask.LobbyUI);
				MainUiManager.Instance.ShowMainBg(false);

				CheckPreAction();
			}
			return null;
		}

		EventResult OnGarageClicked(object data)
		{
			ChangeTask(ETask.GARAGE);
			return null;
		}
		EventResult OnVehicleConfirmFinish(object data)
		{
			ChangeTask(ETask.GARAGE);
			return null;
		}

		EventResult OnInviteeJoinedRoom(object data)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowLoading, false);
			ChangeTask(ETask.CREATE_MATCH);
			return null;
		}
		EventResult OnGachaTranstoPlatform(object data)
		{
			ChangeTask(ETask.GACHA_PLATFORM);
			return null;
		}

		EventResult OnUserProfileClicked(object data)
		{
			PopupManager.Instance.ShowPlayerProfile(Services.Get<PlayerManager>().GetLocalPlayer().GetProfile(), null);
			return null;
		}
		EventResult OnSettingClicked(object data)
		{
			ChangeTask(ETask.SETTING);
			return null;
		}
		EventResult OnFtueDirectionStarted(object data)
		{
			ChangeTask(ETask.FTUE_DIRECTION);
			return null;
		}
		EventResult OnFtueTrainingMatchEntered(object data)
		{
			ChangeTask(ETask.FTUE_TRAINING_MATCH);
			return null;
		}

		/// <summary>
		/// The open-store event is sent first so an already open store switches to the requested
		/// product type; the task only changes when the store is not current.
		/// </summary>
		EventResult OnStoreCoinClicked(object data)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Store_OpenStore, IAPSettings.EProductType.Exchange);
			Services.Get<CountlyService>().SendStoreAdd();
			if (currentTask != TASKS[(int)ETask.STORE])
				ChangeTask(ETask.STORE);
			return null;
		}
		EventResult OnStoreGoldClicked(object data)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Store_OpenStore, IAPSettings.EProductType.Purchase);
			Services.Get<CountlyService>().SendStoreAdd();
			if (currentTask != TASKS[(int)ETask.STORE])
				ChangeTask(ETask.STORE);
			return null;
		}
		/// <summary>
		/// Unlike the coin and gold buttons, the crates button sends its store analytics only when
		/// the store is being entered.
		/// </summary>
		EventResult OnStoreCratesClicked(object data)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Store_OpenStore, IAPSettings.EProductType.DailyDeal);
			if (currentTask != TASKS[(int)ETask.STORE])
			{
				Services.Get<CountlyService>().SendStore();
				ChangeTask(ETask.STORE);
			}	
			return null;
		}

		EventResult OnCustomMatchClicked(object data)
		{
			ChangeTask(ETask.CREATE_MATCH);
			return null;
		}

		EventResult OnLobbyUIClicked(object data)
		{
			ChangeTask(ETask.LobbyUI);
			return null;
		}

		/// <summary>
		/// A player who has never changed their name gets the edit-name window first; once the name
		/// changes, this handler runs again with the same event data.
		/// </summary>
		EventResult OnEnterCreateMatch(object eventData)
		{
			if (!Services.Get<PlayerManager>().GetLocalPlayer().HadNameChanged())
			{
				PopupManager.Instance.LoadFromResThenShowWindowAsync<EditPlayerNameUI>("Assets/Bundles/UIPrefabs/EditPlayerNameUI.prefab", (p_popup) =>
				{
					p_popup.OnChangedNameCallback = () =>
					{
						OnEnterCreateMatch(eventData);
					};
				}, "ui_editplayername", true, true, false, false);

				return null;
			}

			// Non-null event data must be a MatchMakingType and replaces the current one; null
			// keeps the previous type.
			if (eventData != null)
			{
				NetworkDataManager.MatchMakingType matchType = (NetworkDataManager.MatchMakingType)eventData;
				Services.Get<NetworkDataManager>().CurrentMatchMakingType = matchType;
			}

			// Entering match creation always resets the game mode to Normal.
			Services.Get<NetworkDataManager>().GameMode = GameMode.Normal;

			// Private matches create a room unless the player already owns one. When they do, the
			// UI waits for BeforeShowUI. On failure the loading overlay is hidden and an error is shown.
			if (Services.Get<NetworkDataManager>().CurrentMatchMakingType == NetworkDataManager.MatchMakingType.PRIVATE)
			{
				if (!Services.Get<CreateMatchService>().IsMatchOwner())
				{
					Services.Get<CountlyService>().SendCreateMatch();
					Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowLoading, true);
					Services.Get<CreateMatchService>().CreateRoom((success) =>
					{
						if (success)
						{
							Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowLoading, false);
							ChangeTask(ETask.CREATE_MATCH);
						}
						else
						{
							RiDebug.LogError("Failure to create room, fix me");
							Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowLoading, false);
							ShowErrorPopup(LocalizationManager.Localize("MainMenu.NetworkConnectionError"), () => { });
						}
					});
				}
				else
				{
					Services.Get<CreateMatchService>().BeforeShowUI(() =>
					{
						ChangeTask(ETask.CREATE_MATCH);
					});
				}
			}
			else
			{
				// Non-private types create a room for others and open CREATE_MATCH right away,
				// without waiting for a callback.
				Services.Get<CreateMatchService>().CreateRoomForOthers();
				ChangeTask(ETask.CREATE_MATCH);
			}
			return null;
		}
		EventResult OnSocialChatClicked(object eventData)
		{
			Services.Get<CountlyService>().SendChat();
			// A "Live_Public" argument selects tab state 0 and any other value, including null,
			// selects 3.
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_ChangeSocialScreenTapState, ((string)eventData == "Live_Public") ? 0 : 3);
			ChangeTask(ETask.SOCIAL);
			return null;
		}

		EventResult OnSocialFriendClicked(object eventData)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_ChangeSocialScreenTapState, 1);

			ChangeTask(ETask.SOCIAL);
			return null;
		}

		EventResult OnSocialProfileClicked(object eventData)
		{
			Services.Get<EventManager>().SendEvent(EGameEvents.UI_Social_ChangeSocialScreenTapState, 4);

			ChangeTask(ETask.SOCIAL);
			return null;
		}

		EventResult OnCreateMatchClicked(object eventData)
		{
			ChangeTask(ETask.CREATE_MATCH);
			return null;
		}
		EventResult OnCancelPrivateMatch(object data)
		{
			ChangeTask(ETask.LobbyUI);
			PopupManager.Instance.OnLobby = true;
			return null;
		}

		/// <summary>
		/// Checks run in order and the first failure stops: locked tournaments show the unlock
		/// level, a missing tournament id shows a description, then the event check and the
		/// player-in-match check may show their own popups. Only when all pass is TOURNAMENT
		/// entered.
		/// </summary>
		EventResult OnTournamentClick(object data)
		{
			if (Services.Get<TournamentService>().IsLockTournment())
			{
				PopupManager.Instance.LoadDialoguePopup((p_popup) =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(string.Empty);
					p_popup.SetBodyText(string.Format(LocalizationManager.Localize("Lobby.litteNotice8"), Services.Get<TournamentService>().GetUnLockLevel()));
				}, false);
				return null;
			}

			// Analytics skips the virtual click sent by the constructor and counts real presses
			// only.
			if (data == null || (string)data != "VIRTUAL_BUTTON_CLICK")
			{
				Services.Get<CountlyService>().SendTournament();
			}
			if (Services.Get<TournamentService>().GetCurrentId() <= 0)
			{
				PopupManager.Instance.LoadDialoguePopup((p_popup) =>
				{
					p_popup.transform.SetAsLastSibling();
					p_popup.SetTitleText(LocalizationManager.Localize("Lobby.MainMenu.Tournament_Desc1"));
					p_popup.SetBodyText(LocalizationManager.Localize("Lobby.MainMenu.Tournament_Desc2"));
				}, false);
				return null;
			}

			if (!Services.Get<TournamentService>().CheckIsInEventAndPopup())
				return null;

			if (Services.Get<CreateMatchService>().IsPopupPlayerInMatch())
				return null;

			ChangeTask(ETask.TOURNAMENT);
			return null;
		}

		EventResult OnShareCodeClicked(object data)
		{
			ChangeTask(ETask.SHARECODE);
			return null;
		}
		/// <summary>
		/// Leaves MATCH_LOADING for LobbyUI before a connection error popup; other tasks are left
		/// as they are.
		/// </summary>
		void BeforeEngineRestart()
		{
			if (currentTask == TASKS[(int)ETask.MATCH_LOADING])
			{
				ChangeTask(ETask.LobbyUI);
			}
		}

		EventResult OnGotMatchId(object data)
		{
			return null;
		}

		EventResult OnMatckMakingStarted(object data)
		{
			MainUiManager.Instance.ShowMatchSearchUI();
			return null;
		}

		EventResult OnMatchMakingCanceled(object data)
		{
			MainUiManager.Instance.HideMatchSearchUI();
			return null;
		}

		EventResult OnCarUpgradeButtonClicked(object data)
		{
			ChangeTask(ETask.CAR_UPGRADE_UI);
			return null;
		}

		/// <summary>
		/// While queued for matchmaking, asks the server for the queue status. A null reply, or a
		/// reply whose data has an empty pendingDomain, shows the match-already-started popup; a
		/// reply without data shows nothing.
		/// </summary>
		EventResult OnAppResumed(object eventData)
		{
			if (Services.Get<CreateMatchService>().IsInMatchmakingQueue)
			{
				new GetMatchMakingInfo().Send(serverData =>
				{
					if ((serverData != null && serverData.data != null && string.IsNullOrEmpty(serverData.data.pendingDomain)) || serverData == null)
					{
						ShowMatchStartedPopup();
					}
				});
			}
			return null;
		}

		/// <summary>
		/// Hides the matchmaking search UI along with showing the popup.
		/// </summary>
		void ShowMatchStartedPopup()
		{
			PopupManager.Instance.LoadDialoguePopup((p_popup) =>
			{
				p_popup.transform.SetAsLastSibling();
				p_popup.SetTitleText(LocalizationManager.Localize("MainMenu.networkConnectionErrorTitle"));
				p_popup.SetBodyText(LocalizationManager.Localize("MainMenu.matchAlreadyHappen"));
			}, false);
			MainUiManager.Instance.HideMatchSearchUI();
		}


		/// <summary>
		/// True when the local player's coins reach requiredCoin.
		/// </summary>
		bool CheckEntryFee(int requiredCoin)
		{
			return Services.Get<PlayerManager>().GetLocalPlayer().Coin >= requiredCoin;
		}
		bool CheckHasEnoughBill(int requiredAmount)
		{
			return Services.Get<PlayerManager>().GetLocalPlayer().Gold >= requiredAmount;
		}

		/// <summary>
		/// True when the player has any nonzero Gold, whatever the amount, or enough coins. With
		/// Gold 0, Coin 50 and requiredCoin 100, it returns false.
		/// </summary>
		bool CheckEnoughBillorCoin(int requiredCoin)
		{
			return Services.Get<PlayerManager>().GetLocalPlayer().Gold != 0 || CheckEntryFee(requiredCoin);
		}

		EventResult OnCheckLaunchUrl(object data)
		{
			CheckLaunchURL();

			return null;
		}

		/// <summary>
		/// Copies and clears UnityDeeplinks.LaunchUrl so each deeplink is handled once, strips the
		/// scheme prefix, then acts on "challenge=" or "room=" payloads.
		/// </summary>
		void CheckLaunchURL()
		{

			RiDebug.Log("@@@@@@ 0 Launch URL " + UnityDeeplinks.LaunchUrl);
			string launchUrl = !string.IsNullOrEmpty(UnityDeeplinks.LaunchUrl) ? UnityDeeplinks.LaunchUrl.Substring(0) : null;
			UnityDeeplinks.LaunchUrl = null;
			RiDebug.Log("@@@@@@ 1 Launch URL " + launchUrl);
			if (string.IsNullOrEmpty(launchUrl)) return;

			launchUrl = GetFormatUrl(launchUrl);

			RiDebug.Log("Launch URL " + launchUrl);
			if (string.IsNullOrEmpty(launchUrl)) return;

			if (launchUrl.StartsWith("challenge=", StringComparison.OrdinalIgnoreCase))
			{
				long challengeID = 0;
				// A challenge id that does not parse as a long is ignored. A valid one hides the
				// current base page and challenges that player.
				if (long.TryParse(launchUrl.Substring("challenge=".Length), out challengeID))
				{
					PopupManager.Instance.DisableCurrentBasePage();
					Services.Get<CreateMatchService>().ChallengePlayer(challengeID);
				}
			}
			else if (launchUrl.StartsWith("room=", StringComparison.OrdinalIgnoreCase))
			{
				// Everything after "room=" is passed on as the room id, without validation.
				string roomId = string.Empty;
				roomId = launchUrl.Substring("room=".Length);
				RiDebug.Log("@@@@@@ RoomID= " + roomId);
				Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_UpdateInviteDeeplinkRoomId, roomId);
			}
		}

		/// <summary>
		/// Removes the launch prefix and keeps the query. "https" is tested before "http" because
		/// every https link also starts with "http". For example, an https link to the deeplink
		/// domain ending "/launch?room=abc" becomes "room=abc". Custom-scheme links must use the
		/// product name in all lower or all upper case, and anything else returns an empty string,
		/// which CheckLaunchURL ignores.
		/// </summary>
		string GetFormatUrl(string launchUrl)
		{
			if (launchUrl.StartsWith("https"))
			{
				return launchUrl.Replace(string.Format("https://{0}/launch?", RB.Consts.AppUrl.DEEPLINK_DOMAIN), string.Empty);
			}
			else if (launchUrl.StartsWith("http"))
			{
				return launchUrl.Replace(string.Format("http://{0}/launch?", RB.Consts.AppUrl.DEEPLINK_DOMAIN), string.Empty);
			}
			else if (launchUrl.StartsWith(Application.productName.ToLower()))
			{
				return launchUrl.Replace(string.Format("{0}://launch?", Application.productName.ToLower()), string.Empty);
			}
			else if (launchUrl.StartsWith(Application.productName.ToUpper()))
			{
				return launchUrl.Replace(string.Format("{0}://launch?", Application.productName.ToUpper()), string.Empty);
			}

			return string.Empty;
		}

		/// <summary>
		/// Polls through TimerManager: until the chat reports connected, the same timer is reset
		/// and re-added. Once connected, the room id stored in timer.Data is joined as a group
		/// channel.
		/// </summary>
		void GotoChatChanel(Timer timer)
		{
			var results = Services.Get<EventManager>().SendEvent(EGameEvents.Chat_CheckChatConnected);
			if (results == null || (bool)results.Response == false)
			{
				timer.Reset();
				Services.Get<TimerManager>().Add(timer);
				return;
			}

			string roomId = (string)timer.Data;
			Services.Get<EventManager>().SendEvent(EGameEvents.Chat_JoinChannel, string.Format("sendbird_group_channel_{0}", roomId));
		}

		/// <summary>
		/// A true argument marks every item in the current garage data as owned on the client;
		/// false or missing garage data changes nothing.
		/// </summary>
		EventResult OnUnLockCars(object data)
		{
			bool unlock = (bool)data;
			if (!unlock) return null;

			if (Services.Get<GarageService>().CurrentGarageData != null)
			{
				for (int i = 0; i < Services.Get<GarageService>().CurrentGarageData.items.Length; ++i)
				{
					Services.Get<GarageService>().CurrentGarageData.items[i].owned = true;
				}
			}
			return null;
		}

		/// <summary>
		/// Without match settings or their server data, the match cannot start, so the player
		/// returns to LobbyUI with loading screens hidden. Otherwise lobby pages and the current
		/// popup are closed for the match.
		/// </summary>
		EventResult OnSetupMatchInfo(object data)
		{
			if (Services.Get<MainGameDataManager>().m_MatchSetting == null || Services.Get<MainGameDataManager>().m_MatchSetting.m_serverData == null)
			{
				ChangeTask(ETask.LobbyUI);
				Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ShowLoading, false);
				MainUiManager.Instance.ShowInitLoadingScreen(false);
				Debug.LogError("Stadium Data is null , return to Lobby.");
				return null;
			}

			PopupManager.Instance.DestroyAllBasePage();
			PopupManager.Instance.CloseCurrentPopup();
			PopupManager.Instance.OnLobby = false;
			return null;
		}

		/// <summary>
		/// ORs the state values of the listed tasks into one mask, which AddTask takes as the set
		/// of states a task runs in. For example, GetActiveStates(ETask.LobbyUI, ETask.LEVELUP) is
		/// TASKS[LobbyUI] | TASKS[LEVELUP].
		/// </summary>
		long GetActiveStates(params ETask[] etasks)
		{
			long state = 0;
			for (int i = 0; i < etasks.Length; ++i)
			{
				state |= TASKS[(int)etasks[i]];
			}
			return state;
		}
		/// <summary>
		/// Moving to the screen on top of the back stack is treated as back, so the stack does not
		/// grow. Example: LobbyUI to GARAGE to STORE leaves [0, L, G]; choosing GARAGE from STORE
		/// pops to [0, L] instead of pushing.
		/// </summary>
		void ChangeTask(ETask task)
		{
			long taskState = TASKS[(int)task];

			if (previousTask.Count > 0 && taskState == previousTask[previousTask.Count - 1])
			{
				OnBackToPreviousTask(null);
				return;
			}
			else
			{
				previousTask.Add(currentTask);
			}



			currentTask = TASKS[(int)task];
			RiDebug.Log("@@@@@@ ChangeTask. new task=" + task);
			TaskManager.ChangeState(TASKS[(int)task]);

			// OnTaskEntered runs after the TaskManager switch, so the LobbyUI trim sees the stack
			// with the state just pushed.
			OnTaskEntered(task);

			Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_UITaskChanged, task);

			// Each arrival at LobbyUI asks for FTUE: a pending practice gift enters it directly,
			// otherwise the FTUE check event is raised.
			if (task == ETask.LobbyUI)
			{
				if (Services.Get<GarageService>().HasPracticeGift())
					Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_EnterFtue, null);
				else
					Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_CheckFtue, null);
			}
		}
		/// <summary>
		/// Used only for back navigation: it neither pushes onto previousTask nor calls
		/// OnTaskEntered or sends Lobby_UITaskChanged, but it still raises the LobbyUI FTUE events.
		/// </summary>
		void ChangeTask(long task)
		{
			currentTask = task;
			TaskManager.ChangeState(task);

			if (task == TASKS[(int)ETask.LobbyUI])
			{
				if (Services.Get<GarageService>().HasPracticeGift())
					Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_EnterFtue, null);
				else
					Services.Get<EventManager>().SendEvent(EGameEvents.Lobby_CheckFtue, null);
			}
		}

		void OnTaskEntered(ETask task)
		{
			switch (task)
			{
				// Entering LobbyUI keeps only the first stack entry, so back navigation cannot
				// leave the lobby for screens visited before it.
				case ETask.LobbyUI:
					if (previousTask.Count > 1)
					{
						previousTask.RemoveRange(1, previousTask.Count - 1);
					}
					break;

				// Pending room invite and match challenge requests are dismissed once a match
				// starts loading.
				case ETask.MATCH_LOADING: //Join Or Create Match flow 
					Services.Get<NewsCenterServices>().DismissCertainRequestType(NewsCenterServices.RequestType.INVITE_JOIN_ROOM);
					Services.Get<NewsCenterServices>().DismissCertainRequestType(NewsCenterServices.RequestType.MATCH_ROOM_CHALLENGE);
					break;
			}
		}

		/// <summary>
		/// A stack left with only a non-LobbyUI entry gets LobbyUI added and its bottom set to 0,
		/// so back lands on LobbyUI. The top entry is then entered and removed; a stack of one or
		/// none is left unchanged.
		/// </summary>
		EventResult OnBackToPreviousTask(object eventData)
		{

			if (previousTask.Count == 1 && previousTask[0] != TASKS[(int)ETask.LobbyUI])
			{
				previousTask.Add(TASKS[(int)ETask.LobbyUI]);
				previousTask[0] = 0;
			}

			if (previousTask.Count > 1)
			{
				ChangeTask(previousTask[previousTask.Count - 1]);
				previousTask.RemoveAt(previousTask.Count - 1);
			}
			return null;
		}

		EventResult OnAchievementRewardClicked(object data)
		{
			ChangeTask(ETask.ACHIEVEMENT);
      return null;
		}

		/// <summary>
		/// One-shot: it stops listening at once. Non-null data must be a GiftData array.
		/// </summary>
		EventResult OnGotPendingGiftList(object data)
		{
      StopListenForEvent(EGameEvents.Network_GotGiftList);

			if (data != null)
			{
				ELNONEX.HTTPRequests.ClaimGift.GiftData[] gifts = (ELNONEX.HTTPRequests.ClaimGift.GiftData[])data;
				CheckAndClaimGachaGift(new List<ELNONEX.HTTPRequests.ClaimGift.GiftData>(gifts));
			}
      return null;

		}
		/// <summary>
		/// Collects the ids of gacha-category gifts, skipping null entries, and claims them in one
		/// request; with none, no listener is added and no request is sent.
		/// </summary>
		public void CheckAndClaimGachaGift(List<ELNONEX.HTTPRequests.ClaimGift.GiftData> pendingGifts)
		{
			if (pendingGifts == null || pendingGifts.Count <= 0) return;

			ELNONEX.HTTPRequests.ClaimGift.GiftData giftData = null;

			List<int> tempIdList = new List<int>();

			for (int i = 0; i < pendingGifts.Count; ++i)
			{
				giftData = pendingGifts[i];
				if (giftData == null) continue;

				if (giftData.category == "gacha")
				{
					tempIdList.Add(giftData.id);
				}
			}

			if (tempIdList.Count > 0)
			{
				ListenForEvent(EGameEvents.Network_GotClaimGift, OnClaimedGift);
				ClaimGift.Send(tempIdList);
			}
		}

		/// <summary>
		/// After the claim reply, the next inventory update is awaited; the listeners run claim,
		/// then inventory, then stop.
		/// </summary>
		EventResult OnClaimedGift(object evtResult)
		{
			StopListenForEvent(EGameEvents.Network_GotClaimGift);
			ListenForEvent(EGameEvents.Network_GotInventory, OnGetInventory);
			return null;
		}
		EventResult OnGetInventory(object evtResult)
		{
			ProcessClaimedGift();
			return null;
		}

		void ProcessClaimedGift()
		{
			StopListenForEvent(EGameEvents.Network_GotInventory);
		}

		/// <summary>
		/// Requests profile and ranked data for each player on each side of a ready match. Null
		/// data or null sides do nothing.
		/// </summary>
		void PreGetMatchPlayerRankedData(object eventData)
		{
			if (eventData != null)
			{
				MatchmakingMatchReady data = (MatchmakingMatchReady)eventData;
				if (data == null || data.sides == null) return;

				for (int i = 0; i < data.sides.Length; i++)
				{
					for (int j = 0; j < data.sides[i].Length; ++j)
					{
						Services.Get<PlayerManager>().UpdateProfile(data.sides[i][j].userId);
						Services.Get<PlayerManager>().UpdateRanked(data.sides[i][j].userId);
					}
				}
			}
		}

		EventResult OnChestAnimationStart(object eventData)
		{
			ChangeTask(ETask.CHEST_OPENING);
			return null;
		}

		EventResult OnChestAnimationFinish(object eventData)
		{
			ChangeTask(ETask.LobbyUI);
			return null;
		}
	}
}
