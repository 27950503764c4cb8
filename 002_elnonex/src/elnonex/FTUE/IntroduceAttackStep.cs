/*
 * Shows an attack explanation message and glides the camera from its current pose to a fixed pose.
 * The step ends when the message button is clicked. SetupStep records the start and end poses,
 * Update blends between them over half a second, and the click handler sends the FTUE end event.
 */
using UnityEngine;

using ELNONEX.Event;
using ELNONEX.Service;
using ELNONEX.Utils;

namespace ELNONEX.FTUE
{
    public class IntroduceAttackStep : BaseFtueStep
    {
        private CarCamera   m_carCamera;
        private Vector3     m_startPosition;
        private Vector3     m_endPosition;
        private Vector3     m_startAngles;
        private Vector3     m_endAngles;

        private const float LERP_SPEED  = 2.0f;
        private float       m_timer     = 0.0f;
        private bool        m_isLerp    = true;

        public IntroduceAttackStep() : base()
        {
        }

        public override void SetupStep()
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_MESSAGE_UPDATE, LocalizationManager.Localize(ETextContent.FTUE_TEXT_36));
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_SHOW_MESSAGE, true);

            m_carCamera = Services.Get<MainGameDataManager>().CarCamera;
            // The start pose is read after this call, so the glide begins wherever the camera root
            // sits once ChangePlayer(null) has run.
            m_carCamera.ChangePlayer(null);

            m_startPosition = m_carCamera.RootTrans.position;
            // The target pose sits at z -4 and faces back with yaw 180 and pitch 15.
            m_endPosition = new Vector3(0, 0.5f, -4);

            m_startAngles = m_carCamera.RootTrans.localEulerAngles;
            m_endAngles = new Vector3(15, 180, 0);

            SendAnalytics();
        }

        private void SendAnalytics()
        {
            Services.Get<CountlyService>().SendFtue(CountlyService.FTUEType.TEAM_RED);
        }

        public override void Update(float deltaTime)
        {
            if (!m_isLerp)
            {
                return;
            }

            // At speed 2 the blend factor reaches 1 after 0.5 seconds. Example: at 60 frames per
            // second each frame adds about 0.033.
            m_timer += deltaTime * LERP_SPEED;
            if (m_timer >= 1.0f)
            {
                // Clamping to exactly 1 lands the camera on the end pose on the last frame and
                // stops all later writes.
                m_timer = 1.0f;
                m_isLerp = false;
            }

            m_carCamera.RootTrans.position = Vector3.Lerp(m_startPosition, m_endPosition, m_timer);
            // Angles are blended per component, not along the shortest rotation. Example: a start
            // yaw of 350 moves down through 265 to 180.
            m_carCamera.RootTrans.localEulerAngles = Vector3.Lerp(m_startAngles, m_endAngles, m_timer);
        }

        public override void RegisterCompleteTrigger()
        {
            base.RegisterCompleteTrigger();
            m_eventListener.ListenForEvent(EGameEvents.UI_FTUE_MESSAGE_BUTTON_CLICK, OnStepComplete);
        }

        public override EventResult OnStepComplete(System.Object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.UI_FTUE_END);
            return base.OnStepComplete(eventData);
        }
    }
}
