/*
 * Fills the training selection screen: each slot view at index i gets achievement data under the
 * keys "Training{i+4}_Gold", "_Silver" and "_Bronze", plus a game mode chosen from its index, and
 * then its texts, icons and best record. SetTrainingUi reads the achievement data from the local
 * player when the screen is shown, and OnGotAchievementListData repeats the fill with data pushed
 * by a network event. Each start handler sends Lobby_PracticeStart and stores its slot index in
 * m_LastEnterTrainingIndex, which SetTrainingUi reads and resets to -1 on return. The task also
 * answers tutorial events with the grid position and a slot's mask rectangle.
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.StateManagement;
using ELNONEX.HTTPRequests;
using ELNONEX.UI.Views;
using ELNONEX.Utils;

namespace ELNONEX.UI.Tasks
{
	public class TrainingSelectionTask : Task
	{
		public const string UI_PREFAB_PATH = "converted/TrainingSelectionUi.prefab";

		private TrainingSelectionView m_view = null;

		/// <summary>
		/// Last achievement list used to fill the slots, from either the local player or the
		/// network event.
		/// </summary>
		private AchievementListRequest.AchievementListDataRoot achievementData = null;

		/// <summary>
		/// Set by the first close click; nothing in this class clears it, so the close event is
		/// sent once per instance.
		/// </summary>
		private bool m_isClosing;

		private GameObject m_loadingWindow;

		/// <summary>
		/// Holds the reading taken by the last CheckNetwork call.
		/// </summary>
		private NetworkReachability reachabilty;
		
		public TrainingSelectionTask() : base()
		{
			m_view = MainUiManager.Instance.GetView<TrainingSelectionView>(UI_PREFAB_PATH);
			m_view.Preload();

			// Routed through the object overload at the end of the class, which casts and forwards
			// the data.
			ListenForEvent(EGameEvents.Network_GotAchievementListData, OnGotAchievementListData);

			ListenForEvent(EGameEvents.FTUE_SET_TRAINING_GRID_POSITION, OnSetTrainingGridPosition);
			ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_TRAINING_DETAIL, OnGetTrainingDetailMaskData);

			// Only these five start handlers are subscribed here; OnHitBall, OnHitBallWithBoost
			// and OnHitBallWithBrake are public but are not registered in this constructor.
			ListenForEvent(EGameEvents.UI_Training_HitBallWithJump, OnHitBallWithJump);
			ListenForEvent(EGameEvents.UI_Training_Goalie, OnGoalie);
			ListenForEvent(EGameEvents.UI_Training_Shooting, OnShooting);
			ListenForEvent(EGameEvents.UI_Training_FreePlayWithAI, OnFreePlayWithAI);
			ListenForEvent(EGameEvents.UI_Training_FreePlay, OnFreePlay);
		}

		public override void Destroy()
		{
			base.Destroy();

			if(null != m_view)
			{
				m_view.Destroy();
			}
		}

		public override void Pause()
		{
			if(null != m_view)
			{
				m_view.TransitionOut();
			}
		}

		public override void Resume()
		{
			// Resume goes through Show(true), so returning to the screen refills every slot from
			// the player's current data.
			Show(true);
		}

		public override void Show(bool show)
		{
			if (show)
			{
				if(null != m_view)
				{
					m_view.TransitionIn();
				}

				// Slot data is filled after the transition starts, so any record changes made
				// during a training run appear when the screen comes back.
				SetTrainingUi();

				Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_EnableToggleGroup, true);
				Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_ShowLoadingWindow, false);
				Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_ToggleLobbyButton, 8);
			}
		}

		public override void Update(float deltaTime)
		{

		}

		/// <summary>
		/// Fills every slot, then works out the snap index: the first slot whose three achievements
		/// are not all unlocked. Free play slots never count as complete, so with slots 0 to 2
		/// finished the search stops at 3 and the saved last index is ignored. Otherwise a saved
		/// index of 0 or more replaces the result and is reset to -1 so it is used only once. The
		/// chosen index is written to the log.
		/// </summary>
		public void SetTrainingUi(int forceSnapIndex = -1)
		{
			int snapIndex = 0;
			achievementData = Services.Get<PlayerManager>().GetLocalPlayer().GetAchievementListData();

			int singleTrainingCount = m_view.GetSingleTrainingCount();
			string modeKey = null;
			SingleTrainingSelectionView singleTraining = null;		

			for (int i = 0; i < singleTrainingCount; i++)
			{
				// For example, slot 0 reads "Training4_Gold", "Training4_Silver" and
				// "Training4_Bronze".
				modeKey = "Training" + (i + 4).ToString();
				singleTraining = m_view.GetSingleTrainingView(i);
				singleTraining.SetGoldAchievementData(achievementData.GetData(modeKey + "_Gold"));
				singleTraining.SetSilverAchievementData(achievementData.GetData(modeKey + "_Silver"));
				singleTraining.SetBronzeAchievementData(achievementData.GetData(modeKey + "_Bronze"));
				singleTraining.SetGameMode(AvailableTrainingSelevtion(i));
				SetupSingleTrainingData(singleTraining);
			}

			// find the first that does not have all rewards
			for(int i = 0; i < singleTrainingCount; i++)
			{
				if(!IsAllAchievementsComplete(m_view.GetSingleTrainingView(i)))
				{
					snapIndex = i;
					break;
				}
			}

			if(snapIndex == 3)
			{
				RiDebug.Log("User got all training rewards, snap to \"free play\"");
				
			}
			else if(Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex >= 0) // user just back from training, snap to the last one
			{
				snapIndex = Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex;

				RiDebug.Log("User is just back from training, need to snap to the last one");

				Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = -1;
			}
			else
			{
				RiDebug.Log("User is not back from training, snap to the one which the rewards are not all got yet");
				
			}

			RiDebug.Log(string.Format("Training selection snap to {0}", snapIndex));

			// Both this call and OnCloseBtnClick send UI_EnableTrainingSelection: false here, true
			// there.
			Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_EnableTrainingSelection, false);

			MainUiManager.Instance.HideLoadingWindow();
		}

		public void OnGotAchievementListData(AchievementListRequest.AchievementListDataRoot data)
		{
			achievementData = data;
			
			// Same fill as SetTrainingUi but with the pushed data; it does no snapping and leaves
			// the loading window alone.
			int singleTrainingCount = m_view.GetSingleTrainingCount();
			string modeKey = null;
			SingleTrainingSelectionView singleTraining = null;		

			for (int i = 0; i < singleTrainingCount; i++)
			{
				modeKey = "Training" + (i + 4).ToString();
				singleTraining = m_view.GetSingleTrainingView(i);
				singleTraining.SetGoldAchievementData(achievementData.GetData(modeKey + "_Gold"));
				singleTraining.SetSilverAchievementData(achievementData.GetData(modeKey + "_Silver"));
				singleTraining.SetBronzeAchievementData(achievementData.GetData(modeKey + "_Bronze"));
				singleTraining.SetGameMode(AvailableTrainingSelevtion(i));
				SetupSingleTrainingData(singleTraining);
			}
		}

		/// <summary>
		/// Slots 0 to 4 map to jump, goalie, shooting, free play with AI and free play, matching
		/// the indices the start handlers store; any other index logs an error and returns Normal.
		/// </summary>
		private GameMode AvailableTrainingSelevtion(int index)
		{
			GameMode gameMode;
			switch (index)
			{
			case 0:
				gameMode = GameMode.Practice_HitBallWithJump;
				break;
			case 1:
				gameMode = GameMode.Practice_Goalie;
				break;
			case 2:
				gameMode = GameMode.Practice_Shooting;
				break;
			case 3:
				gameMode = GameMode.Practice_FreePlayWithAI;
				break;
			case 4:
				gameMode = GameMode.Practice_FreePlay;
				break;
			default:
				gameMode = GameMode.Normal;
				RiDebug.LogError("Error index of available training.");
				break;
			}
			return gameMode;
		}
		
		public void OnCloseBtnClick()
		{
			if(m_isClosing)
				return;

			m_isClosing = true;

			Services.Get<EventManager>().SendEvent((int)EGameEvents.UI_EnableTrainingSelection, true);
		}
		
		private int LastUnlocked()
		{
			// Finds the first locked slot and returns the index just before it, or 0 if slot 0 is
			// locked. It returns -1 when nothing is locked; for example, if slot 2 is the first
			// locked slot the result is 1.
			int singleTrainingCount = m_view.GetSingleTrainingCount();
			int lastLockedIndex = -1;
			for (int i = 0; i < singleTrainingCount; i++)
			{
				if (CheckLocked(m_view.GetSingleTrainingView(i)))
				{
					lastLockedIndex = i;
					break;
				}
			}
			
			if (-1 == lastLockedIndex)
			{
				return lastLockedIndex;
			}
			
			lastLockedIndex--;
			if (lastLockedIndex < 0)
			{
				lastLockedIndex = 0;
			}
			return lastLockedIndex;
		}

		public void SetupSingleTrainingData(SingleTrainingSelectionView singleTraining)
		{
			AchievementListRequest.AchievementData achievementData = null;

			// The prize icon starts hidden and is shown if any tier has an unlock time.
			singleTraining.ShowPrizeIcon(false);
			
			// bronze
			achievementData = singleTraining.GetBronzeAchievementData();
			if (null != achievementData)
			{
				// The text comes from the data of the first entry in changes.
				singleTraining.SetBronezeText(achievementData.changes[0].data);
				
				if (!string.IsNullOrEmpty(achievementData.unlockedTime))
				{
					singleTraining.ShowPrizeIcon(true);
					// The sprites are set in bronze, silver, gold order, so when several tiers are
					// unlocked the gold call comes last.
					singleTraining.SetBronzeSprite();
				}
			}
			
			// silver
			achievementData = singleTraining.GetSilverAchievementData();
			if (null != achievementData)
			{
				singleTraining.SetSilverText(achievementData.changes[0].data);
				
				if (!string.IsNullOrEmpty(achievementData.unlockedTime))
				{
					singleTraining.ShowPrizeIcon(true);
					singleTraining.SetSilverSprite();
				}
			}
			
			// gold
			achievementData = singleTraining.GetGoldAchievementData();
			if (null != achievementData)
			{
				singleTraining.SetGoldText(achievementData.changes[0].data);
				
				if (!string.IsNullOrEmpty(achievementData.unlockedTime))
				{
					singleTraining.ShowPrizeIcon(true);
					singleTraining.SetGoldSprite();
				}
			}


			//Record
			singleTraining.SetRecord(UpdateRecord(singleTraining));

			// The lock icon and practice time are hidden for every slot, whatever CheckLocked
			// would report.
			singleTraining.ShowLockIcon(false);
			singleTraining.ShowTimePractice(false);
		}

		private string UpdateRecord(SingleTrainingSelectionView singleTraining)
		{
			//Best Record
			LocalPlayerCtrl player = Services.Get<PlayerManager>().GetLocalPlayer();
			int currentBestRecord = 0;

			// During the tutorial no record text is shown at all.
			if(FtueStatus.ShouldStart()) return string.Empty;

			switch(singleTraining.GetGameMode())
			{
				case GameMode.Practice_HitBall:
                    currentBestRecord = player.GetProfile().data.client__bestHitBallTime;
                    // A stored best of -1 means no record, and the method then returns the
                    // localized no-record text; for example a best of 2 here gives "BEST SCORE:
                    // 2-3".
                    if (currentBestRecord > -1)
                    {
                        return string.Format("BEST SCORE: {0}-{1}", currentBestRecord, 5 - currentBestRecord);
                    }
                    break;
				case GameMode.Practice_HitBallWithBoost:
					currentBestRecord = player.GetProfile().data.client__bestHitBallTimeWithBoost;
					if(currentBestRecord > -1)
					{
						return string.Format("BEST TIME: {0} Seconds", currentBestRecord, 5 - currentBestRecord);
					}
					break;
                case GameMode.Practice_HitBallWithBrake:
                    currentBestRecord = player.GetProfile().data.client__bestHitBallTimeWithBrake;
                    if (currentBestRecord > -1)
                    {
                        return string.Format("BEST SCORE: {0}-{1}", currentBestRecord, 5 - currentBestRecord);
                    }
                    break;
                case GameMode.Practice_HitBallWithJump:
                    currentBestRecord = player.GetProfile().data.client__bestHitBallTimeWithJump;
                    if (currentBestRecord > -1)
                    {
						return string.Format("BEST TIME: {0} Seconds", currentBestRecord, 5 - currentBestRecord);
                    }
                    break;
				case GameMode.Practice_Goalie:
					currentBestRecord = player.GetProfile().data.client__bestGoalieScore;
					if(currentBestRecord > -1)
					{
						// The goalie and shooting scores are out of 10: a best of 7 gives "7-3".
						return string.Format("BEST SCORE {0}-{1}",currentBestRecord, 10 - currentBestRecord);
					}
					break;
				case GameMode.Practice_Shooting:
					currentBestRecord = player.GetProfile().data.client__bestShootingScore;
					if(currentBestRecord > -1)
					{
						return string.Format("BEST SCORE: {0}-{1}",currentBestRecord, 10 - currentBestRecord);
					}
					break;
				case GameMode.Practice_FreePlayWithAI:
					// Free play with AI shows no text, while plain free play falls to the default
					// and shows the no-record text.
					return string.Empty;
				default:
					break;
			}

			return LocalizationManager.Localize("HUD/NoRecord_0");
		}

		public bool CheckLocked(SingleTrainingSelectionView singleTraining)
		{
			// Modes unlock at tutorial progress 1, 2, 3 and 4; at progress 2, boost and brake are
			// open while jump and the later modes stay locked.
			int lockProgress = FtueStatus.GetProgress();
			switch (singleTraining.GetGameMode())
			{
			case GameMode.Practice_HitBall:
				return false;
			case GameMode.Practice_HitBallWithBoost:
				return (lockProgress < 1);
			case GameMode.Practice_HitBallWithBrake:
				return (lockProgress < 2);
			case GameMode.Practice_HitBallWithJump:
				return (lockProgress < 3);
			case GameMode.FTUE:
			case GameMode.Practice_FreePlay:
			case GameMode.Practice_FreePlayWithAI:
			case GameMode.Practice_Goalie:
			case GameMode.Practice_Shooting:
				return (lockProgress < 4);
			default:
				RiDebug.LogError("Unknown game mode : " + singleTraining.GetGameMode());
				break;
			}
			// An unknown mode is logged and counted as locked.
			return true;
		}

		private void OnDestroy()
		{

		}

		public EventResult OnHitBall(object eventData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_PracticeStart, GameMode.Practice_HitBall);
			// The three plain hit-ball variants all record slot 0.
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 0;

			return null;
		}

		public EventResult OnHitBallWithBoost(object eventData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_PracticeStart, GameMode.Practice_HitBallWithBoost);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 0;
			return null;
		}

		public EventResult OnHitBallWithBrake(object eventData)
		{
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_PracticeStart, GameMode.Practice_HitBallWithBrake);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 0;
			return null;
		}
		
		public EventResult OnHitBallWithJump(object eventData)
		{
			Services.Get<CountlyService>().SendTrainingNewHeights();
			
			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_PracticeStart, GameMode.Practice_HitBallWithJump);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 0;
			return null;
		}

		public EventResult OnGoalie(object eventData)
		{
			Services.Get<CountlyService>().SendTrainingGoalie();

			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_PracticeStart, GameMode.Practice_Goalie);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 1;
			return null;
		}

		public EventResult OnShooting(object eventData)
		{
			Services.Get<CountlyService>().SendTrainingShooting();

			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_PracticeStart, GameMode.Practice_Shooting);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 2;
			return null;
		}

		public EventResult OnFreePlayWithAI(object eventData)
		{
			Services.Get<CountlyService>().SendTrainingFreePractice();

			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_PracticeStart, GameMode.Practice_FreePlayWithAI);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 3;
			return null;
		}
		
		public EventResult OnFreePlay(object eventData)
		{
			Services.Get<CountlyService>().SendTrainingSolo();

			Services.Get<EventManager>().SendEvent((int)EGameEvents.Lobby_PracticeStart, GameMode.Practice_FreePlay);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 4;
			return null;
		}
		
		private bool CheckNetwork()
		{
			bool issue = false;
			// Returns true when the device has any kind of reachability and false when it reports
			// NotReachable.
			reachabilty = Application.internetReachability;
            if (reachabilty == NetworkReachability.NotReachable)
			{
				issue = false;
			}
			else
			{
				issue = true;
			}

			return issue;
		}

		public bool IsAllAchievementsComplete(SingleTrainingSelectionView singleTraining)
		{
			// Free play modes have no achievements, so they never count as complete.
			if(singleTraining.GetGameMode() == GameMode.Practice_FreePlay || singleTraining.GetGameMode() == GameMode.Practice_FreePlayWithAI)
				return false;

			// The null checks come first so the unlockedTime reads below cannot hit a missing
			// tier.
			if( null != singleTraining.GetGoldAchievementData() &&
				null != singleTraining.GetSilverAchievementData() &&
				null != singleTraining.GetBronzeAchievementData() &&
				!string.IsNullOrEmpty(singleTraining.GetGoldAchievementData().unlockedTime) &&
				!string.IsNullOrEmpty(singleTraining.GetSilverAchievementData().unlockedTime) &&
				!string.IsNullOrEmpty(singleTraining.GetBronzeAchievementData().unlockedTime) )
			{
				return true;
			}

			return false;
		}

		//-------------------------------------------------------------------------
		// Event Handlers
		//-------------------------------------------------------------------------
		private EventResult OnGotAchievementListData(object eventData)
		{
			// eventData must be an AchievementListDataRoot, otherwise the cast throws.
			OnGotAchievementListData((AchievementListRequest.AchievementListDataRoot)eventData);
			return null;
		}

		private EventResult OnSetTrainingGridPosition(object eventData)
		{
			// eventData must be a boxed float giving the grid's x position.
			m_view.SetGridPositionX((float)eventData);
			return null;
		}

		private EventResult OnGetTrainingDetailMaskData(object eventData)
		{
			// eventData is a boxed int slot index, and it must be a valid index into the view's
			// slots.
			int index = (int)eventData;
			SingleTrainingSelectionView svtView = m_view.GetSingleTrainingView(index);
			FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
			maskData.position = svtView.GetBackgroundImagePosition();
			// The background size is scaled by the grid's x scale so the mask matches the slot's
			// size on screen; the result goes back to the sender in the EventResult.
			maskData.sizeDelta = svtView.GetBackgroundImageSizeDelta() * m_view.GetGridLocalScaleX();
			return new EventResult(true, maskData);
		}
	}
}
