/*
 * Runs the training selection screen. The constructor preloads the view and subscribes to
 * achievement data, FTUE grid and mask requests, and five training-entry UI events. Show and
 * Resume fill every tile from the local player's achievements: medal data, game mode, medal
 * sprites and record text. They then pick a tile to snap to. Each entry handler calls
 * CountlyService, sends VirtualHitEnd with the chosen game mode, and stores the tile index in
 * MainGameDataManager.m_LastEnterTrainingIndex. The next SetTrainingUi reads that index and resets
 * it to -1.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.UI.Views;
using ELNONEX.HTTPRequests;
using ELNONEX.Service;
using ELNONEX.RB;
using ELNONEX.RB.Data;

namespace ELNONEX.Tasks
{
	public class TrainingSelectionTask : Task
	{
		private TrainingSelectionView m_view;
		/// <summary>
		/// Holds the latest achievement list, replaced both by SetTrainingUi and by the achievement
		/// event.
		/// </summary>
		private AchievementListRequest.AchievementListDataRoot achievementData;
		/// <summary>
		/// Only OnCloseBtnClick sets this, and it is never reset here, so only the first close
		/// click sends the tween event.
		/// </summary>
		private bool m_isClosing = false;
		private GameObject m_loadingWindow;
		/// <summary>
		/// Cached by CheckNetwork as a side effect.
		/// </summary>
		private NetworkReachability reachabilty;
		
		public TrainingSelectionTask() :
			base()
		{
			// The view is preloaded in the constructor, so SingleTraining is available before Show
			// or any event handler runs.
			m_view = new TrainingSelectionView();
			m_view.Preload();

			ListenForEvent(EGameEvents.Network_GotAchievementListData, OnGotAchievementListData);

			ListenForEvent(EGameEvents.FTUE_SET_TRAINING_GRID_POSITION, OnSetTrainingGridPosition);

			ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_TRAINING_DETAIL, OnGetTrainingDetailMaskData);

			ListenForEvent(EGameEvents.UI_Training_HitBallWithJump, this.OnHitBallWithJump);
			ListenForEvent(EGameEvents.UI_Training_Goalie, this.OnGoalie);
			ListenForEvent(EGameEvents.UI_Training_Shooting, this.OnShooting);
			ListenForEvent(EGameEvents.UI_Training_FreePlayWithAI, this.OnFreePlayWithAI);
			ListenForEvent(EGameEvents.UI_Training_FreePlay, this.OnFreePlay);
		}

		public override void Destroy()
		{
			// The base task is torn down before the view is destroyed.
			base.Destroy();

			if (m_view != null) {
				m_view.Destroy();
			}
		}

		public override void Pause()
		{
			// Pause only transitions the view out and leaves the main UI state sent by Show
			// untouched.
			if (m_view  != null)
			{
				m_view.TransitionOut();
			}
		}

		public override void Resume()
		{
			Show(true);
		}

		public override void Show(bool show)
		{
			// Show(false) does nothing, so hiding is done through Pause.
			if (show)
			{
				m_view.TransitionIn();

				SetTrainingUi ();

				// Show main window
				Services.Get<EventManager>().SendEvent(EGameEvents.Set_Main_UI_Buttons_CanvasGroup, true);
				Services.Get<EventManager>().SendEvent(EGameEvents.Set_Main_UI_Scroll_Button, false);

				Services.Get<EventManager> ().SendEvent (EGameEvents.Set_Main_UI_Tabs_Mask, (int)UI.MainUiManager.Tabs.Training);
			}
		}

		public override void Update(float deltaTime)
		{
		}

		public ELNONEX.UI.SingleTrainingSelection GetTrainingDetail(int index)
		{
			// Out-of-range indexes return null instead of throwing.
			if (index < 0 || index >= m_view.SingleTraining.Length)
			{
				return null;
			}
			return m_view.SingleTraining[index];
		}

		/*
		 * Set training UI data.
		 * */
		public void SetTrainingUi(int forceSnapIndex = -1)
		{
			// Snap to the specified index.
			int indexToSnap = 0;
			{
				// Get achievements data.
				achievementData = Services.Get<PlayerManager> ().GetLocalPlayer (false).GetAchievementListData ();
				// Each tile i reads achievement keys built from i + 4; for example, i = 0 reads
				// "Training4_Gold", "Training4_Silver" and "Training4_Bronze".
				for (int i = 0; i < m_view.SingleTraining.Length; i++) {
					string achievementPrefix = "Training" + (i + 4).ToString ();
					m_view.SingleTraining [i].GoldAchievementData = achievementData.GetData (achievementPrefix + "_Gold");
					m_view.SingleTraining [i].SilverAchievementData = achievementData.GetData (achievementPrefix + "_Silver");
					m_view.SingleTraining [i].BronzeAchievementData = achievementData.GetData (achievementPrefix + "_Bronze");
					m_view.SingleTraining [i].GameMode = AvailableTrainingSelevtion (i);
					// Index is assigned only here, not in the achievement-event path.
					m_view.SingleTraining [i].Index = i;
					SetupSingleTrainingData (m_view.SingleTraining [i]);
				}
			}
			{
				// Picks the first tile whose medals are not all earned. Free play modes never
				// count as complete, so the scan stops at tile 3 at the latest. If tiles 0 to 2
				// are fully medalled, indexToSnap becomes 3.
				for (int i = 0; i < m_view.SingleTraining.Length; i++) {
					if (!IsAllAchievementsComplete(m_view.SingleTraining[i])) {
						indexToSnap = i;
						break;
					}
				}
			}
			// When indexToSnap is 3, the stored last-entered index is neither read nor reset.
			if (indexToSnap == 3) {
				RiDebug.Log ("User got all training rewards, snap to \"free play\"");
			} 
			else 
			{
				if (Services.Get<MainGameDataManager> ().m_LastEnterTrainingIndex >= 0) {
					// Otherwise the last entered tile wins over the first incomplete one, and it
					// is reset to -1 so this applies only once after returning.
					indexToSnap = Services.Get<MainGameDataManager> ().m_LastEnterTrainingIndex;
					RiDebug.Log ("User is just back from training, need to snap to the last one");
					Services.Get<MainGameDataManager> ().m_LastEnterTrainingIndex = -1;
				} else {
					RiDebug.Log ("User is not back from training, snap to the one which the rewards are not all got yet");
				}
			}

			RiDebug.Log (string.Format ("Training selection snap to {0}", indexToSnap));
			// Sends false here, whereas OnCloseBtnClick sends true for the same event.
			Services.Get<EventManager>().SendEvent(EGameEvents.Tween_To_Training_Selection_Status_Ball, false);
			MainUiManager.Instance.HideLoadingWindow ();
		}

		public void OnGotAchievementListData(AchievementListRequest.AchievementListDataRoot data)
		{
			achievementData = data;
			// Same tile fill as SetTrainingUi, but it neither sets Index nor recomputes the snap
			// or touches the main UI.
			for (int i = 0; i < m_view.SingleTraining.Length; i++) {
				string achievementPrefix = "Training" + (i + 4).ToString ();
				m_view.SingleTraining [i].GoldAchievementData = achievementData.GetData (achievementPrefix + "_Gold");
				m_view.SingleTraining [i].SilverAchievementData = achievementData.GetData (achievementPrefix + "_Silver");
				m_view.SingleTraining [i].BronzeAchievementData = achievementData.GetData (achievementPrefix + "_Bronze");
				m_view.SingleTraining [i].GameMode = AvailableTrainingSelevtion (i);
				SetupSingleTrainingData (m_view.SingleTraining [i]);
			}
		}
		/// <summary>
		/// Maps tile position to game mode: 0 jump, 1 goalie, 2 shooting, 3 free play with AI, 4
		/// free play. Any other index logs an error and yields GameMode.Normal.
		/// </summary>
		private GameMode AvailableTrainingSelevtion(int index){
			GameMode gamemode;
			switch(index){
			case 0:
				gamemode = GameMode.Practice_HitBallWithJump;
				break;
			case 1:
				gamemode = GameMode.Practice_Goalie;
				break;
			case 2:
				gamemode = GameMode.Practice_Shooting;
				break;
			case 3:
				gamemode = GameMode.Practice_FreePlayWithAI;
				break;
			case 4:
				gamemode = GameMode.Practice_FreePlay;
				break;
			default:
				gamemode = GameMode.Normal;
				RiDebug.LogError ("Error index of available training.");
				break;
			}
			return gamemode;
		}
		public void OnCloseBtnClick()
		{
			if (m_isClosing) return;
			m_isClosing = true;
			Services.Get<EventManager>().SendEvent(EGameEvents.Tween_To_Training_Selection_Status_Ball, true);
		}

		/// <summary>
		/// Returns the tile before the first locked one. If tile 3 is the first locked, it returns
		/// 2; if tile 0 is locked, it clamps to 0; if none is locked, it returns -1.
		/// </summary>
		private int LastUnlocked(){
			int lastunlockindex = -1;
			for (int i = 0; i < m_view.SingleTraining.Length; i++) {
				if(CheckLocked(m_view.SingleTraining[i])){
					lastunlockindex = i;
					break;
				}
			}
			if(lastunlockindex == -1){
				return lastunlockindex;
			}

			lastunlockindex --;
			if (lastunlockindex < 0) {
				lastunlockindex = 0;
			}
			return lastunlockindex;
		}
		public void SetupSingleTrainingData(ELNONEX.UI.SingleTrainingSelection singleTraining)
		{
			
			// The prize icon is hidden first and shown only if some medal has a non-empty
			// unlockedTime.
			singleTraining.ShowPrizeIcon (false);

			// Medals are applied bronze, silver, then gold, so the highest earned medal's sprite
			// is the one left; with bronze and silver earned, silver shows.
			if (singleTraining.BronzeAchievementData != null && !string.IsNullOrEmpty(singleTraining.BronzeAchievementData.unlockedTime)) {
				singleTraining.ShowPrizeIcon (true);
				singleTraining.SetBronzeSprite ();
			}

			if (singleTraining.SilverAchievementData != null && !string.IsNullOrEmpty(singleTraining.SilverAchievementData.unlockedTime)) {
				singleTraining.ShowPrizeIcon (true);
				singleTraining.SetSilverSprite ();
			}

			if (singleTraining.GoldAchievementData != null && !string.IsNullOrEmpty(singleTraining.GoldAchievementData.unlockedTime)) {
				singleTraining.ShowPrizeIcon (true);
				singleTraining.SetGoldSprite ();
			}

			singleTraining.SetRecord(UpdateRecord(singleTraining));
			// The lock icon is always hidden here, whatever CheckLocked would return.
			singleTraining.ShowLockIcon (false);

			// Only the free-play-with-AI tile shows its practice count; all other tiles hide the
			// time-practice element.
			if (singleTraining.GameMode == GameMode.Practice_FreePlayWithAI) {
				singleTraining.UpdatePracticeCount ();
			} else {
				singleTraining.ShowTimePractice (false);
			}
		}

		private string UpdateRecord(ELNONEX.UI.SingleTrainingSelection singleTraining)
		{
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer(false);
			
			// While the FTUE should start, no record text is shown.
			if (FtueStatus.ShouldStart())
			{
				return String.Empty;
			}

			// A best value of -1 or lower means no record, which falls through to localized entry
			// 494. For example, a goalie best of 7 gives "BEST SCORE 7-3", and a shooting best of
			// 4 gives "BEST SCORE: 4-6".
			int bestResult = 0;
			switch (singleTraining.GameMode)
			{
				case GameMode.Practice_HitBall:
					bestResult = (localPlayer.GetProfile().data.client__bestHitBallTime);
					if (bestResult > -1)	return string.Format("BEST SCORE: {0}-{1}", bestResult, (5 - bestResult));
					break;
				case GameMode.Practice_HitBallWithBoost:
					bestResult = (localPlayer.GetProfile().data.client__bestHitBallTimeWithBoost);
					if (bestResult > -1)	return string.Format("BEST TIME: {0} Seconds", bestResult, (5 - bestResult));
					break;
				case GameMode.Practice_HitBallWithBrake:
					bestResult = (localPlayer.GetProfile().data.client__bestHitBallTimeWithBrake);
					if (bestResult > -1)	return string.Format("BEST SCORE: {0}-{1}", bestResult, (5 - bestResult));
					break;
				case GameMode.Practice_HitBallWithJump:
					bestResult = (localPlayer.GetProfile().data.client__bestHitBallTimeWithJump);
				if (bestResult > -1)	return string.Format("BEST TIME: {0} Seconds", bestResult);
					break;
				case GameMode.Practice_Goalie:
					bestResult = (localPlayer.GetProfile().data.client__bestGoalieScore);
					if (bestResult > -1)	return string.Format("BEST SCORE {0}-{1}", bestResult, (10 - bestResult));
					break;
				case GameMode.Practice_Shooting:
					bestResult = (localPlayer.GetProfile().data.client__bestShootingScore);
					if (bestResult > -1)	return string.Format("BEST SCORE: {0}-{1}", bestResult, (10 - bestResult));
					break;
				// Free play with AI always shows an empty record, while Practice_FreePlay reaches
				// the default branch and shows entry 494.
				case GameMode.Practice_FreePlayWithAI:
					return String.Empty;
				default:
					break;
			}

			return LocalizationManager.Localize(494);
		}

		public bool CheckLocked(ELNONEX.UI.SingleTrainingSelection singleTraining)
		{
			// A tile is locked while FTUE progress is below the mode's threshold. With progress 2,
			// brake is unlocked and jump is locked because 2 < 3.
			int progress = FtueStatus.GetProgress();

			switch (singleTraining.GameMode)
			{
				case GameMode.Practice_HitBall:	 
					return false;
				case GameMode.Practice_HitBallWithBoost:	 
					return (progress < 1);
				case GameMode.Practice_HitBallWithBrake:	 
					return (progress < 2);
				case GameMode.Practice_HitBallWithJump:	 
					return (progress < 3);
				case GameMode.FTUE:
				case GameMode.Practice_FreePlay:
				case GameMode.Practice_FreePlayWithAI:
				case GameMode.Practice_Shooting:
				case GameMode.Practice_Goalie:
					return (progress < 4);
				default:
					// Unknown modes, including Normal, are logged and treated as locked.
					RiDebug.LogError("Unknown game mode : " + singleTraining.GameMode);
				break;
			}
			return true;
		}

		void OnDestroy(){
			
		}

		public EventResult OnHitBall(object eventData)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.VirtualHitEnd, GameMode.Practice_HitBall);
			// Each entry handler stores the tile position that AvailableTrainingSelevtion maps to
			// its mode, so SetTrainingUi can snap back to it.
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 0;
			return null;
		}
		public EventResult OnHitBallWithBoost(object eventData)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.VirtualHitEnd, GameMode.Practice_HitBallWithBoost);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 0;
			return null;
		}
		public EventResult OnHitBallWithBrake(object eventData)
		{
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.VirtualHitEnd, GameMode.Practice_HitBallWithBrake);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 0;
			return null;
		}
		public EventResult OnHitBallWithJump(object eventData)
		{
			Services.Get<CountlyService> ().SendTrainingNewHeights ();
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.VirtualHitEnd, GameMode.Practice_HitBallWithJump);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 0;

			return null;
		}
		public EventResult OnGoalie(object eventData)
		{
			Services.Get<CountlyService> ().SendTrainingGoalie ();
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.VirtualHitEnd, GameMode.Practice_Goalie);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 1;

			return null;
		}
		public EventResult OnShooting(object eventData)
		{
			Services.Get<CountlyService> ().SendTrainingShooting ();
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.VirtualHitEnd, GameMode.Practice_Shooting);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 2;

			return null;
		}
		public EventResult OnFreePlayWithAI(object eventData)
		{
			// With no practices left, the handler returns before any event is sent or any index is
			// stored.
			if (Services.Get<PlayerManager> ().GetLocalPlayer (false).TimesPracticed <= 0) {
				return null;
			}
			Services.Get<CountlyService>().SendTrainingFreePractice();
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.VirtualHitEnd, GameMode.Practice_FreePlayWithAI);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 3;

			return null;
		}
		public EventResult OnFreePlay(object eventData)
		{
			Services.Get<CountlyService> ().SendTrainingSolo ();
			Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.VirtualHitEnd, GameMode.Practice_FreePlay);
			Services.Get<MainGameDataManager>().m_LastEnterTrainingIndex = 4;

			return null;
		}

		private bool CheckNetwork(){
			bool nerworkOK = false;
			reachabilty = Application.internetReachability;
			// Any reachability other than NotReachable, over carrier or local network, counts as
			// OK.
			if (reachabilty == NetworkReachability.NotReachable) {
				nerworkOK = false;
			} else {
				nerworkOK = true;
			}
			return nerworkOK;
		}
		// is all Achievement Complete
		public bool IsAllAchievementsComplete(ELNONEX.UI.SingleTrainingSelection singleTraining)
		{
			// Free play tiles are never complete, which lets the snap scan in SetTrainingUi end on
			// them.
			if(singleTraining.GameMode == GameMode.Practice_FreePlay || singleTraining.GameMode ==  GameMode.Practice_FreePlayWithAI){
				return false;
			}
			// All three medals must exist and have a non-empty unlockedTime.
			if (singleTraining.GoldAchievementData != null && singleTraining.SilverAchievementData != null 
				&& singleTraining.BronzeAchievementData != null
				&& !string.IsNullOrEmpty( singleTraining.GoldAchievementData.unlockedTime )
				&& !string.IsNullOrEmpty( singleTraining.SilverAchievementData.unlockedTime )
				&& !string.IsNullOrEmpty( singleTraining.BronzeAchievementData.unlockedTime )
				) {
				return true;
			}
			return false;
		}

		private EventResult OnGotAchievementListData(object eventData)
		{
			// The event data must be an AchievementListDataRoot, otherwise the cast throws.
			OnGotAchievementListData((AchievementListRequest.AchievementListDataRoot)eventData);
			return null;
		}

		private EventResult OnSetTrainingGridPosition(object eventData)
		{
			// Unboxing requires the event data to be a boxed float; a boxed int or double throws.
			m_view.SetGridPositionX((float)eventData);
			return null;
		}

		private EventResult OnGetTrainingDetailMaskData(object eventData)
		{
			// The index must be a valid tile index, or the array access throws.
			int index = (int)eventData;
			FtueMaskController.FtueMaskData data = new FtueMaskController.FtueMaskData();
			data.position = m_view.SingleTraining[index].GetBackgroundImagePosition();
			// The size is scaled by the grid's x scale so the mask matches the tile on screen.
			data.sizeDelta = m_view.SingleTraining[index].GetBackgroundImageSizeDelta() * m_view.GetGridLocalScaleX();
			// Returning the mask data in the EventResult hands it back to the event's sender.
			return new EventResult(true, data);
		}
	}
}
