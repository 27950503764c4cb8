/*
 * Counts round time from the frame deltas passed to Update and reports it about once a second
 * through the event manager. The report is either remaining seconds (total minus elapsed) or, when
 * counting up, elapsed seconds. When remaining time reaches zero in a non-practice match with tied
 * scores, it switches to overtime once and may show a sudden-death popup. The flow manager
 * restarts a round by calling ResetPassedTime, then SetRemainTime, then Update(0).
 */
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.RB.Data;
using ELNONEX.Utils;

namespace ELNONEX
{
    public class RoundTimeMeter
    {
        private const float EVERY_SECOND = 1f;
        private int m_totalTime;


        private float m_passedTime;
        private bool m_isGameOver;
        private int m_remainTime;
        /// <summary>
        /// Countdown to the next report; it starts at one second, so the first report comes only
        /// after about a second of updates.
        /// </summary>
        private float m_timer_eachSecondSender = EVERY_SECOND;
        private bool m_isOverTime = false;
        private bool m_isCountUp = false;


        public RoundTimeMeter(int totalTime)
        {
            m_totalTime = totalTime;
        }

        public int RemainTime { get { return m_remainTime; } }
        public int TimePassed { get { return (int)m_passedTime; } }
        public bool IsOverTime { get { return m_isOverTime; } }
        public bool m_IsCountUp
        {
            get { return m_isCountUp; }
            set { m_isCountUp = value; }
        }

        /// <summary>
        /// The tick that finds the countdown at or below zero only resets it and reports, without
        /// subtracting that frame's delta; with 0.5-second frames the countdown goes 1, 0.5, 0, and
        /// the third call reports.
        /// </summary>
        public void Update(float deltaTime)
        {
            m_passedTime += deltaTime;

			if (m_timer_eachSecondSender > 0)
            {
                m_timer_eachSecondSender -= deltaTime;
            }
            else
            {
                m_timer_eachSecondSender = EVERY_SECOND;
                if (m_isCountUp)
                {
                    SetToToalPassedTime(m_passedTime);
                }
                else
                {
                    
                    // Elapsed time is truncated to whole seconds: a total of 10 with 3.7 seconds
                    // passed reports 10 - 3 = 7.
                    SetRemainTime(m_totalTime - (int)m_passedTime);
                }
            }
        }

        public void ResetPassedTime()
        {
            m_passedTime = 0;
        }

        public void SetRemainTime(int remainTime)
        {
            EventManager eventManager = ELNONEX.Utils.Services.Get<EventManager>();

            m_remainTime = remainTime;
            eventManager.SendEvent(EGameEvents.Invidiual_RemainTimeOnTimer, remainTime);
            if (m_remainTime <= 0)
            {
                var mainGameDataManager = Services.Get<MainGameDataManager>();
                GameMode gameMode = Services.Get<NetworkDataManager>().GameMode;
                // Overtime applies only outside NONE and the practice modes, and only when scores
                // are tied; m_isOverTime keeps it from triggering twice. Career matches without
                // overtime and a pending first-time flow still set the flag but skip the popup.
                if(
                    gameMode != GameMode.NONE &&
                    gameMode != GameMode.Practice_Shooting &&
                    gameMode != GameMode.Practice_Goalie &&
                    gameMode != GameMode.Practice_HitBall &&
                    gameMode != GameMode.Practice_HitBallWithBrake)
                {
                    if (mainGameDataManager.IsEqualScores() && m_isOverTime == false)
                    {

                        m_isOverTime = true;
                        Services.Get<AccoladeManager>().IsOverTime = true;

                        if (Services.Get<CareerModeService>().IsCareerMode() && !Services.Get<CareerModeService>().HasOverTime)
                            return;

                        // Skip sudden death announment.
                        if (FtueStatus.ShouldStart())
                            return;

                        PopupManager.Instance.LoadFromResThenShowWindowAsync<SuddenDeathUI>("Assets/Bundles/UIPrefabs/SuddenDeathUI.prefab", p_popup =>
                            {
                                p_popup.SetText(LocalizationManager.Localize(961));
                            }
                        , "ui_suddendeath");
                    }
                }
            }
        }

        public void SetToToalPassedTime(float passedTime)
        {
            EventManager eventManager = ELNONEX.Utils.Services.Get<EventManager>();
            eventManager.SendEvent(EGameEvents.Invidiual_RemainTimeOnTimer, TimePassed);
        }
    }
}
