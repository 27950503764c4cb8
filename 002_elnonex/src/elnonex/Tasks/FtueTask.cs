/*
 * Drives the first-time user experience. Events from the lobby, HUD and chest flow ask for an
 * FtueStep, and CreateFtueMaskController shows it through a FtueMaskController popup that is
 * loaded once and reused. Most steps wait until the HUD's slide-in animation has finished. A
 * request made before that is parked in m_standByStep and replayed by the slide-in handler. The
 * constructor checks stored progress right away and either starts the practice step or sends
 * FTUE_END_FTUE.
 */
using UnityEngine;
using ELNONEX.Utils;
using ELNONEX.Event;

namespace ELNONEX.Tasks {

	public class FtueTask : StateManagement.Task {
		/// <summary>
		/// The numbers line up with the integer progress from FtueStatus.GetProgress, which
		/// CheckFtueProgress and OnStartCarUpgradeFTUE compare against.
		/// </summary>
		public enum FtueStep {
			None = 0,
			Shop = 1,
			Training = 2,
			GarageBack = 3,
			PracticeMatch = 4,
			PracticeGift = 5,
			Achievement = 6,
			NextAchievement = 7,
            FtueFinishGetCar = 8,
            UnlockChest = 9,
            OpenChest = 10,
            CarUpgrade = 11

        };

		private const string FTUE_MASK_UI_PATH = "Assets/Bundles/UIPrefabs/Popup/FtueMask.prefab";
		private FtueMaskController 	m_ftueMaskController;
		/// <summary>
		/// Last step handed to the mask, None at first. A second request for the same step is
		/// ignored.
		/// </summary>
		private FtueStep 			m_currentStep;
		/// <summary>
		/// Step waiting for the HUD slide-in; the slide-in handler replays it and then resets it to
		/// None.
		/// </summary>
		private FtueStep 			m_standByStep;
		public FtueStep StandByStep { 
			get {
				return m_standByStep;
			}
		}
		/// <summary>
		/// Cleared whenever the HUD is shown, and set when its slide-in animation ends.
		/// </summary>
		private bool 				m_hudSlideInFinished;
		/// <summary>
		/// Set when practice mode completes; the next chest-open animation uses it up to start the
		/// get-car step.
		/// </summary>
		private bool				m_isFtueCompleted;

		public FtueTask () {
			LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
			// Marks training as started for the local player the first time this task is built.
			if (!localPlayer.GetProfile().data.client__startedTraining) {
				localPlayer.SetStartedTraining();
			}
			ListenForEvent(EGameEvents.FTUE_START_NEW_PROGRESS, 				OnFtueStartNewProgress);
			ListenForEvent(EGameEvents.FTUE_DESTROY_SCREEN, 					OnFtueDestroyScreen);
			ListenForEvent (EGameEvents.Lobby_EnterTrainingMode,   			OnFtueDestroyScreen);
			ListenForEvent(EGameEvents.FTUE_GACHA_FINISH, 						OnFtueGachaFinish);
			ListenForEvent(EGameEvents.FTUE_START_PRACTICE_GIFT_FTUE,			OnStartPracticeGiftFTUE);
			ListenForEvent(EGameEvents.FTUE_START_ACHIEVEMENT_FTUE,			OnStartAchievementFTUE);
			ListenForEvent(EGameEvents.FTUE_START_NEXT_ACHIEVEMENT_FTUE,		OnStartNextAchievementFTUE);
			ListenForEvent(EGameEvents.UI_HUD_OnAnimationSlideInFinished, 		OnHudAnimationSlideInFinished, true, 			0);
			ListenForEvent(EGameEvents.FTUE_GET_COMPLETED_CAR_FINISH, 			OnFtueCompletedGetCar);
			ListenForEvent(EGameEvents.UI_HUD_OnShow, 							OnHudShow, 						true, 			0);
			ListenForEvent(EGameEvents.UI_Lobby_OnPracticeModeComplete, 		OnPracticeModeComplete);
			ListenForEvent(EGameEvents.ChestAnimation_Finish, 					OnChestOpenAnimationFinished); 
			ListenForEvent(EGameEvents.FTUE_START_UNLOCK_CHEST, 				OnStartUnlockChestFTUE);
			ListenForEvent(EGameEvents.FTUE_START_OPEN_CHEST, 					OnStartOpenChestFTUE);
            ListenForEvent(EGameEvents.FTUE_START_CAR_UPGRADE, 				OnStartCarUpgradeFTUE);             

			// The progress check runs at once, without waiting for an FTUE_START_NEW_PROGRESS
			// event.
			OnFtueStartNewProgress(null);
		}

		public override void Destroy () {
			OnFtueDestroyScreen(null);
			base.Destroy();
		}

		public override void Pause () {
			Show(false);
		}

		public override void Resume () {
			Show(true);
		}

		public override void Show (bool show) {
		}

		public override void Update (float deltaTime) {
		}

		// ========================================================================

		private void CheckFtueProgress () {
			// FTUE_END_FTUE is sent when the FTUE should not start, or when progress is 2 or more.
			// Progress 0 picks the first step and progress 1 picks the practice step.
			if (!FtueStatus.ShouldStart()) {
				Services.Get<EventManager>().SendEvent((int)EGameEvents.FTUE_END_FTUE, null);
				return;
			}
			int progress = FtueStatus.GetProgress();

			if (progress == 0) {
				StartFirstFTUE();
			} else if (progress == 1) {
				StartPracticeFTUE();
			} else {
				Services.Get<EventManager>().SendEvent((int)EGameEvents.FTUE_END_FTUE, null);
			}
		}

		private void StartFirstFTUE (){
		}

		private void StartGatchaFTUE (){
			CreateFtueMaskController(FtueStep.Shop);
		}

		private void StartTrainingFTUE(){
			CreateFtueMaskController(FtueStep.Training);
		}

		private void StartPracticeFTUE(){
			// UI input is turned off before the practice mask is requested. The get-car and chest
			// steps turn it back on.
			MainUiManager.Instance.DeactiveEventSystem();
			CreateFtueMaskController(FtueStep.PracticeMatch);
		}

		private void CreateFtueMaskController(FtueStep ftueStep){
			// Achievement steps are dropped while the main FTUE should still start, or once the
			// player has seen the achievement FTUE.
			if (ftueStep == FtueStep.Achievement || ftueStep == FtueStep.NextAchievement) {
				if (FtueStatus.ShouldStart() || Services.Get<PlayerManager>().GetLocalPlayer().SeenAchievementFTUE) {
					return;
				}
			}
			m_standByStep = ftueStep;
			// These steps need the HUD to have slid in; NextAchievement, UnlockChest and OpenChest
			// skip the wait. Example: Shop requested while the flag is false stays in
			// m_standByStep until OnHudAnimationSlideInFinished calls back with it.
			if (m_standByStep == FtueStep.Shop || 
				m_standByStep == FtueStep.Training ||
				m_standByStep == FtueStep.PracticeMatch || 
				m_standByStep == FtueStep.Achievement || 
				m_standByStep == FtueStep.PracticeGift || 
				m_standByStep == FtueStep.GarageBack ||
				m_standByStep == FtueStep.FtueFinishGetCar ||
				m_standByStep == FtueStep.CarUpgrade) {
				if (!m_hudSlideInFinished) {
					return;
				}
			}
			// This check comes after the standby bookkeeping, so a repeated request still updates
			// m_standByStep but doesn't restart the step.
			if (m_currentStep == ftueStep) {
				return;
			}
			m_currentStep = ftueStep;
			if (null != m_ftueMaskController) {
				StartFtueStep(ftueStep);
			} else {
				// The first request loads the mask prefab asynchronously. The step starts in the
				// callback, after the controller is stored and moved last among its siblings.
				PopupManager.Instance.LoadFromResThenShowWindowAsync<FtueMaskController>(
					FTUE_MASK_UI_PATH,
				    delegate (FtueMaskController p_popup) {
						m_ftueMaskController = p_popup;
						m_ftueMaskController.transform.SetAsLastSibling();
			    		StartFtueStep(ftueStep);
			    	},
					"ui_ftue", true, true, false, false
			    );
			}
		}

		private void StartFtueStep(FtueStep ftueStep){
			m_ftueMaskController.StartFtueStep(ftueStep);
		}

		private EventResult OnFtueStartNewProgress(object eventData) {
			CheckFtueProgress();
			return null;
		}

		private EventResult OnFtueGachaFinish(object eventData) {
			CreateFtueMaskController(FtueStep.GarageBack);
			return null;
		}

		private EventResult OnFtueDestroyScreen(object eventData) {
			if (null != m_ftueMaskController) {
				// Only the mask's game object is destroyed; the field is not set to null here.
				GameObject.Destroy(m_ftueMaskController.gameObject);
			}
			return null;
		}

		private EventResult OnStartPracticeGiftFTUE(object eventData) {
			CreateFtueMaskController(FtueStep.PracticeGift);
			return null;
		}

		private EventResult OnStartAchievementFTUE(object eventData) {
			CreateFtueMaskController(FtueStep.Achievement);
			return null;
		}

		private EventResult OnStartNextAchievementFTUE(object eventData) {
			CreateFtueMaskController(FtueStep.NextAchievement);
			return null;
		}

		private EventResult OnHudAnimationSlideInFinished(object eventData) {
			m_hudSlideInFinished = true;
			// The replay comes after the flag is set, so the parked step passes the slide-in check
			// this time.
			if (m_standByStep != FtueStep.None) {
				CreateFtueMaskController(m_standByStep);
				m_standByStep = FtueStep.None;
			}

			return null;
		}

		private EventResult OnFtueCompletedGetCar(object eventData) {
			MainUiManager.Instance.ActiveEventSystem();
			CreateFtueMaskController(FtueStep.FtueFinishGetCar);
			return null;
		}

		private EventResult OnStartUnlockChestFTUE(object eventData) {
			MainUiManager.Instance.ActiveEventSystem();
			CreateFtueMaskController(FtueStep.UnlockChest);
			return null;
		}

		private EventResult OnStartOpenChestFTUE(object eventData) {
			MainUiManager.Instance.ActiveEventSystem();
			CreateFtueMaskController(FtueStep.OpenChest);
			return null;
		}

		private EventResult OnStartCarUpgradeFTUE(object eventData) {
			// The step runs only for progress up to 3, and only when the player owns a skill card
			// for the selected car.
			if (FtueStatus.GetProgress() <= 3) 
			{
				if(Services.Get<SkillCardService>().GetFirstOwnedCard(Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId()) != null)
				{					
					MainUiManager.Instance.DeactiveEventSystem();
					CreateFtueMaskController(FtueStep.CarUpgrade);					
				}
			}
			return null;
		}

		private EventResult OnHudShow(object eventData) {
			bool show = (bool)eventData;
			if (show) {
				// A new HUD show makes the following steps wait for its next slide-in, while a
				// false payload leaves the flag alone. The payload must be a boxed bool.
				m_hudSlideInFinished = false;			
			}
			return null;
		}

		private EventResult OnPracticeModeComplete(object data) {
			m_isFtueCompleted = true;
			return null;
		}

		private EventResult OnChestOpenAnimationFinished(object eventData) {
			if(m_isFtueCompleted){
				// The flag is cleared before use, so one practice completion starts the get-car
				// step only once.
				m_isFtueCompleted = false;
				OnFtueCompletedGetCar(null);
			}
			return null;
		}
	}

}
