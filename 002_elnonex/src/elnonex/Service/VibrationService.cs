/*
 * Plays haptic feedback for game events through an Android native vibration backend. The
 * constructor builds the backend and subscribes to a voice-chat event that records whether voice
 * is active. PlayVibration then checks the backend, the user's vibration setting, that flag and
 * the game-over state before passing the type to the backend.
 */
using System;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX.Service
{
    public class VibrationService
    {
        /// <summary>
        /// Stays null if its construction throws, which makes every PlayVibration call return
        /// early.
        /// </summary>
        private IVibrationBase m_vibration;
        private GameEventListener m_eventListener;

        /// <summary>
        /// Updated only by OnVoiceTalking from the MainGame_OnVoiceTalking event.
        /// </summary>
        private bool m_isVoiceTalking;

        /******************************************************************/
        public enum VibrationType
        {
            BALL_HIT,
            CAR_HIT,
            GOAL,
            CAR_CRASH,
            CAR_DESTROY,

            HIGH_SPEED,

            SETTING_OPEN,
            MATCH_DONE,
            MATCH_START
        }

        /******************************************************************/

        public VibrationService()
        {
            // Any exception during setup is logged and swallowed, so a service that is only partly
            // set up can exist.
            try
            {
                m_vibration = new VibrationAndroidNative();

                m_eventListener = new GameEventListener();
                m_eventListener.ListenForEvent(EGameEvents.MainGame_OnVoiceTalking, OnVoiceTalking);

                if (m_vibration != null)
                {
                    m_vibration.Init();
                }
            }
            catch (Exception e)
            {
                RiDebug.LogException(e);
            }
        }

        /// <summary>
        /// A finalizer runs on the garbage collector's schedule, so the event listener stays
        /// subscribed until then.
        /// </summary>
        ~VibrationService()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        private EventResult OnVoiceTalking(object eventData)
        {
            // Unboxing cast: the event payload must be a bool, or this throws.
            var isTalking = (bool) eventData;
            m_isVoiceTalking = isTalking;

            return null;
        }


        /******************************************************************/
        public int PlayVibration(VibrationType type)
        {
            // Returns -1 on every path, including after playing, so the result does not tell
            // callers whether anything vibrated.
            if (m_vibration == null)
            {
                return -1;
            }

            // The user's vibration setting from GameSettingsService.
            if (ServiceLocator<GameSettingsService>.Instance.Data.Vibration == false)
            {
                return -1;
            }

            if (m_isVoiceTalking)
            {
                //음성채팅 수신할 시 진동 세기 늘어나면서 간헐적으로 Crash 발생 -> 진동재생 취소
                return -1;
            }

            if (Services.Get<MainGameDataManager>().IsGameOver)
            {
                //게임 종료 처리중
                return -1;
            }

            // Reached only when a backend exists, vibration is enabled, voice is not active and
            // the game is not over.
            m_vibration.PlayVibration(type);

            return -1;
        }
    }
}
