/*
 * Shows time-running-out effects while a match clock runs. At 60 and 30 seconds remaining it posts
 * a notice event and a popup. From 10 down to 1 it posts a final-countdown event, shows a
 * countdown window and plays a crowd sound. m_lastTimeRemainingEffect lets only times at or below
 * the last shown one trigger, goals silence the sound until the replay ends, and game over closes
 * the countdown window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ELNONEX.Event;
using ELNONEX.Utils;

namespace ELNONEX
{
    public class TimeRemainingEffect
    {
        private GameEventListener m_eventListener;
        /// <summary>
        /// Lowest remaining time that produced an effect, starting at the game time read at
        /// construction.
        /// </summary>
        private float m_lastTimeRemainingEffect;

        private List<int> m_showRemainingTimeTiming = new List<int>() {30, 60};

        private bool m_replay = false;
        /// <summary>
        /// Null until the async load finishes, so countdown ticks before then skip the window but
        /// still send the event and the sound.
        /// </summary>
        private MainGameTimeFinalCountDownUI m_countdownUI;
        /// <summary>
        /// A notice time equal to the starting time is skipped, so a 60-second game shows no
        /// 60-second notice.
        /// </summary>
        private int m_gameStartTime;

        public TimeRemainingEffect()
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal);
            m_eventListener.ListenForEvent(EGameEvents.Replay_End, OnReplayEnd);
            m_eventListener.ListenForEvent(EGameEvents.NetworkClient_OnGameOver, OnGameOver);

            m_lastTimeRemainingEffect = Services.Get<MainGameDataManager>().GetGameTime();
            m_gameStartTime = Services.Get<MainGameDataManager>().GetGameTime();

            m_replay = false;

            // Assets/Bundles/UIPrefabs/MainGameTimeFinalCountDownUI.prefab
            PopupManager.Instance.LoadFromResThenShowWindowAsync<MainGameTimeFinalCountDownUI>(
                "Assets/Bundles/UIPrefabs/MainGameTimeFinalCountDownUI.prefab", p_popup =>
                {
                    m_countdownUI = p_popup;
                    p_popup.gameObject.SetActive(false);
                }, "ui_matchfinalcountdown");
        }

        public void Destroy()
        { 
            DestroyCountDownUI();
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
        }

        private void DestroyCountDownUI()
        {
            if (m_countdownUI)
            {
                PopupManager.Instance.CloseWindow(m_countdownUI.gameObject);
                m_countdownUI = null;
            }
        }

        private void DoEffect(int remainTime)
        {
            // Example with a 90-second start: 60 shows the notice and sets the mark to 60, 45 does
            // nothing, and 10 starts the countdown; a later 60 is ignored because it is above the
            // mark.
            if (m_lastTimeRemainingEffect >= remainTime)
            {
                if (m_showRemainingTimeTiming.Contains(remainTime))
                {
                    if (m_gameStartTime == remainTime)
                        return;

                    m_lastTimeRemainingEffect = remainTime;

                    Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_RemainingTimeNotice, remainTime);


                    // Assets/Bundles/UIPrefabs/SuddenDeathUI.prefab
                    PopupManager.Instance.LoadFromResThenShowWindowAsync<SuddenDeathUI>("Assets/Bundles/UIPrefabs/SuddenDeathUI.prefab",
                        p_popup =>
                        {
                            p_popup.SetText(String.Format(LocalizationManager.Localize(1281), remainTime.ToString()));
                        }, "ui_suddendeath");
                }
                else if (remainTime <= 10 && remainTime > 0)
                {
                    m_lastTimeRemainingEffect = remainTime;

                    Services.Get<ELNONEX.Event.EventManager>().SendEvent(EGameEvents.MainGame_FinalCountDownAnimation, remainTime);

                    if (m_countdownUI)
                    {
                        m_countdownUI.gameObject.SetActive(true);
                        m_countdownUI.SetupContents(remainTime);
                    }

                    // The crowd count-down sound gets 10 - remainTime as an argument, 0 at ten
                    // seconds and 9 at one, and is not started during a goal replay.
                    if (!m_replay)
                    {
                        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SCC_COUNT_DOWN_CROWD, true, false,
                            10 - remainTime, 0.9f);
                    }
                }
            }
        }

        private EventResult OnRemainTimeChanged(object eventData)
        {
            DoEffect((int) eventData);

            return null;
        }

        /// <summary>
        /// Stops the crowd sound and marks a replay, which lasts until Replay_End.
        /// </summary>
        private EventResult OnGoal(object data)
        {
            SoundManager.Instance.StopSfx(SoundManager.SFX_DEFINE.SCC_COUNT_DOWN_CROWD);
            m_replay = true;
            return null;
        }

        private EventResult OnReplayEnd(object data)
        {
            m_replay = false;

            return null;
        }

        private EventResult OnGameOver(object data)
        {
            DestroyCountDownUI();
            return null;
        }
    }
}
