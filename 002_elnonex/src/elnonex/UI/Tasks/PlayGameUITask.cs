/*
 * Runs the lobby's play-game screen: it loads the PlayGameView and reacts to lobby and
 * first-time-user events. Quick-play and mini-game clicks open their selection UIs through
 * EventManager, and a practice-continue event starts the next practice match unless practice
 * progress is complete. For the tutorial, it answers mask requests with the position and size of
 * the mini-game or streak button. It also runs the streak unlock sequence: lock the button and
 * show the lock effect, wait one second on TimerManager, play the unlock animation, then on the
 * finish event clear the animation and unlock. Showing the screen also sets the menu, currency and
 * camera state and locks streak play while the tutorial should start.
 */
using System.Linq;
using ri.Data;
using ELNONEX.Event;
using ELNONEX.StateManagement;
using ELNONEX.UI;
using ELNONEX.Utils;
using UnityEngine;
using UnityEngine.UI;
using ELNONEX.RB.Data;
using ELNONEX.Service;
using Timer = ELNONEX.Timer;

namespace ELNONEX.UI.Tasks
{
    public class PlayGameUITask : Task
    {
        public const string UI_PREFAB_PATH = "converted/PlayGameUI.prefab";
        /// <summary>
        /// This is the unlock animation started by the timer callback. Once it finishes, an empty
        /// name is played in its place.
        /// </summary>
        const string ANIM_NAME = "PlayGameUI_StreakUnlock_Anim";

        private ELNONEX.UI.Views.PlayGameView m_view = null;

        public PlayGameUITask()
        {
            m_view = MainUiManager.Instance.GetView<ELNONEX.UI.Views.PlayGameView>(UI_PREFAB_PATH);

            ListenForEvent(EGameEvents.UI_Lobby_QuickPlayClicked, OnQuickPlayClick, true);
            ListenForEvent(EGameEvents.UI_Lobby_OnPracticeContinue, OnPracticeContinue, true);
            ListenForEvent(EGameEvents.UI_Lobby_miniGameClicked, OnMiniGameClicked, false);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_MINI_GAME, OnGetMiniGameMask, false);
            ListenForEvent(EGameEvents.FTUE_GET_MASK_DATA_STREAK_PLAY, OnGetStreakGameMask, false);
            ListenForEvent(EGameEvents.FTUE_UNLOCK_STREAK_PLAY_ANIM, OnUnlockStreakPlay, false);
            ListenForEvent(EGameEvents.UI_PLAYGAME_UNLOCK_STREAK_FINISH, OnUnlockAnimFinish, false);
        }

        public override void Pause()
        {
            Visible = false;
        }

        public override void Resume()
        {
            Visible = true;
        }

        public override void Show(bool show)
        {
            if (show)
            {
                if (null != m_view)
                {
                    m_view.TransitionIn();
                }
                // Each show re-broadcasts the lobby surroundings: the menu button goes on, lobby
                // currencies go off, and the camera moves to the play-game mark.
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowMenuButton, true, false);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_ShowLobbyCurrencies, false, false);
                Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_SetLobbyCameraPos, LobbyCamPosMark.PlayGameCamPos);
                // The lock is recomputed on every show, so it follows whatever
                // FtueStatus.ShouldStart() returns at the moment the screen opens.
                SetLockState(FtueStatus.ShouldStart()); // Lock Streak Play in FTUE
            }
            else
            {
                if (null != m_view)
                {
                    m_view.TransitionOut();
                }
            }
        }

        public override void Update(float deltaTime)
        {
        }

        public override void Destroy()
        {
            base.Destroy();

            if (null != m_view)
            {
                m_view.Destroy();
            }
        }

        private Event.EventResult OnMiniGameClicked(object eventData)
        {
            // The analytics event is sent before the mini-game selection UI is opened.
            Services.Get<CountlyService>().SendQuickPlayMini();
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenUI, LobbyState.ETask.MINI_GAME_SELECT_UI);
            return null;
        }

        private Event.EventResult OnPracticeContinue(object eventData)
        {
            // Practice starts only while progress is incomplete; otherwise the event does nothing.
            if (!Services.Get<CareerModeService>().HasCompletedPracticeProgress())
            {
                StartPractice();
            }
            return null;
        }

        Event.EventResult OnQuickPlayClick (object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_OpenUI, LobbyState.ETask.WAGER_MATCH_SELECT_UI);
            return null;
        }

        private void StartPractice()
        {
            SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_CLICK);

            //Find local player
            LocalPlayerCtrl localPlayer = Services.Get<PlayerManager>().GetLocalPlayer();
            // This flag is cleared before the null check below, so it is reset even when the
            // practice match cannot start.
            Services.Get<NetworkDataManager>().IsReMatch = false;   // Prevent from the effect of rematch
            if (localPlayer == null)
            {
                // Without a local player, no match is started and the task is not paused.
                RiDebug.LogError("Fatal error, unable to get player data!");

                return;
            }

            GameEventTypes.StartCareerModeData careerModeData = new GameEventTypes.StartCareerModeData();
            // The country is one step past the current progress, so a progress of 2 gives
            // countryId 3. The careerId is always 1 here.
            careerModeData.countryId = Services.Get<CareerModeService>().GetCurrentPracticeProgress() + 1;
            careerModeData.careerId = 1;

            //Start Career Mode
            Services.Get<CareerModeService>().StartCareerMatch(careerModeData);

            // Send Matchmaking complete event
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_Lobby_MatchmakingComplete);

            // The order runs as: the match is started, the matchmaking-complete event is sent,
            // analytics are recorded, and finally the task pauses.
            Services.Get<CountlyService>().SendParcticeMatchMatchmakingCompleted();
            // Pausing only sets Visible to false; the view does not transition out.
            Pause();
        }

        private EventResult OnGetMiniGameMask(object data)
        {
            // The button's position and sizeDelta are packed into mask data and returned inside
            // the EventResult, so the tutorial can frame that button. This and the streak handler
            // read m_view directly, without a null check.
            FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
            maskData.position = m_view.GetMiniGameBtnPosition();
            maskData.sizeDelta = m_view.GetMiniGameBtnSizeDelta();

            return new EventResult(true, maskData);
        }

        private EventResult OnGetStreakGameMask(object data)
        {
            FtueMaskController.FtueMaskData maskData = new FtueMaskController.FtueMaskData();
            maskData.position = m_view.GetStreakBtnPosition();
            maskData.sizeDelta = m_view.GetStreakBtnSizeDelta();

            return new EventResult(true, maskData);
        }

        private EventResult OnUnlockStreakPlay(object data)
        {
            // The button is locked before the delay, so it looks locked and shows the lock effect
            // during the one-second wait.
            SetLockState(true);
            if (null != m_view)
            {
                m_view.SetLockFxVisible(true);
            }
            
            // play unlock animation after 1s delay
            Services.Get<TimerManager>().Schedule(1f, OnPlayStreakAnim, null);

            return null;
        }

        /// <summary>
        /// Locked shows the lock icon and turns the button and its text gray. Unlocked hides the
        /// icon and restores white. With no view, nothing happens.
        /// </summary>
        private void SetLockState(bool isLock)
        {
            if (null == m_view)
            {
                return;
            }
            if (isLock)
            {
                m_view.VisibleLockIcon(true);
                m_view.SetStreakBtnColor(Color.gray);
                m_view.SetStreakTextColor(Color.gray);
            }
            else
            {
                m_view.VisibleLockIcon(false);
                m_view.SetStreakBtnColor(Color.white);
                m_view.SetStreakTextColor(Color.white);
            }
        }

        /// <summary>
        /// This is the timer callback. It hides the lock effect and starts the unlock animation,
        /// but the button stays locked until the finish event arrives.
        /// </summary>
        private void OnPlayStreakAnim(Timer timer)
        {
            if (null != m_view)
            {
                m_view.SetLockFxVisible(false);
                m_view.PlayAnimation(ANIM_NAME);
            }
        }

        private EventResult OnUnlockAnimFinish(object eventData)
        {
            if (null != m_view)
            {
                // When the unlock animation reports it has finished, an empty animation name is
                // played, and only then is the lock lifted.
                m_view.PlayAnimation(string.Empty);
            }
            
            SetLockState(false);

            return null;
        }
    }
}
