/*
 * Runs the freeplay mode as a step machine over GameStep, with no round time limit because the
 * round length is set to 0 seconds. A step changes either at once through SetCurStep, which runs
 * that step's handler, or one Update later through m_nextStep, which handlers and the
 * countdown-over event use to queue a follow-up step. A goal event adds to the score and moves to
 * Scored. It also halves Time.timeScale and schedules OnNextRound three seconds later. OnNextRound
 * restores normal speed and either starts a replay, when the match's ReplaySwitch is on, or goes
 * straight back to Preparing. A screen touch during the replay or the next timer callback ends the
 * replay and also returns to Preparing.
 */
using UnityEngine;
using System.Collections.Generic;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;

namespace ELNONEX
{
    public class FreeplayGameFlowManager : IGameFlowManager
    {
        /// <summary>
        /// Delay in seconds passed to TimerManager.Schedule between a goal and the OnNextRound
        /// callback.
        /// </summary>
        private const float ON_GOAL_NEXT_ROUND_TIME = 3f;

        /// <summary>
        /// Holds the timer from the most recent OnGoal, overwriting any earlier one; it is kept
        /// only so the Preparing step can take it out of the TimerManager.
        /// </summary>
        Timer m_nextRoundTimer;

        private ELNONEX.Event.GameEventListener m_eventListener;
        /// <summary>
        /// m_curStep is the active step and m_prevStep the one before the last change; m_nextStep
        /// equals m_curStep unless a follow-up step has been queued, which Update then applies.
        /// </summary>
        private GameStep m_prevStep;
        private GameStep m_curStep;
        private GameStep m_nextStep;
        private TimeRemainingEffect m_timeRemainingEffect;
        private RoundTimeMeter m_roundTimeMeter;

        public FreeplayGameFlowManager()
        {
            m_timeRemainingEffect = new TimeRemainingEffect();
            
            // The 0 is stored before the meter is built, so both the meter and the scoreboard
            // reset sent in Init read a round time of 0.
            Services.Get<MainGameDataManager>().RoundTimeInSec = 0;
            m_roundTimeMeter = new RoundTimeMeter( Services.Get<MainGameDataManager>().RoundTimeInSec );

            m_eventListener = new ELNONEX.Event.GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, 99);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownOver, OnCountDownOver);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, OnRemainTimeChanged);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_ReplayTouchScreen, OnReplyTouchScreen);
            m_eventListener.ListenForEvent(EGameEvents.NewsCenter_RequestOK, OnRequestOK);

            // Runs the Init handler immediately, provided the default step value differs from
            // Init; it resets the scoreboard and queues Preparing for the first Update.
            SetCurStep(GameStep.Init);
        }

        public int TimePassed()
        {
            return m_roundTimeMeter.TimePassed;
        }

        /// <summary>
        /// Calling this again does nothing, because each member is set to null after it is
        /// destroyed; the finalizer also calls it.
        /// </summary>
        public void Destroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }

            if (m_timeRemainingEffect != null)
            {
                m_timeRemainingEffect.Destroy();
                m_timeRemainingEffect = null;
            }
        }

        ~FreeplayGameFlowManager()
        {
            Destroy();
        }

        /// <summary>
        /// m_nextStep is set before the handler runs so that a step queued inside OnCurStateChanged
        /// is kept; passing the step already active skips the handler and the
        /// MainGame_OnGameStepChanged event.
        /// </summary>
        public void SetCurStep(GameStep newState)
        {
            m_prevStep = m_curStep;
            m_curStep = newState;
            m_nextStep = m_curStep;

            if (m_prevStep != m_curStep)
            {
                OnCurStateChanged();
            }
        }

        private void OnCurStateChanged()
        {
            RiDebug.Log("OnCurStateChanged m_curStep = " + m_curStep);
            ELNONEX.Event.EventManager eventManager = ELNONEX.Utils.Services.Get<ELNONEX.Event.EventManager>();

            switch (m_curStep)
            {
                case GameStep.None:
                    {
                        break;
                    }

                case GameStep.Init:
                    {
                        // The reset scoreboard receives a game time of 0, the value written in the
                        // constructor.
                        eventManager.SendEvent(EGameEvents.MainGame_ResetScoreBoard,
                            new GameEventTypes.ResetScoreBoard { gameTime = Services.Get<MainGameDataManager>().RoundTimeInSec });
                        
                        m_nextStep = GameStep.Preparing;
                        break;
                    }

                case GameStep.Preparing:
                    {
                        // Takes the timer scheduled by OnGoal out of the TimerManager, for example
                        // when a screen touch ends the replay before that timer has fired.
                        if (m_nextRoundTimer != null)
                        {
                            Services.Get<TimerManager>().Remove(m_nextRoundTimer);
                        }
                        m_nextStep = GameStep.CountDownToStart;
                        eventManager.SendEvent(EGameEvents.MainGame_StartCountDown, null);

                        break;
                    }
                case GameStep.CountDownToStart:
                    {
                        break;
                    }

                case GameStep.Playing:
                    {
                        break;
                    }
            }

            // Sent after any step-specific events for every real change, so listeners see the new
            // step last.
            eventManager.SendEvent(EGameEvents.MainGame_OnGameStepChanged, m_curStep);
        }

        public void Update(float deltaTime)
        {
            // Applies a queued step, so Init → Preparing → CountDownToStart each take one Update
            // call, and the countdown's Playing request lands on the next Update.
            if (m_nextStep != m_curStep)
            {
                SetCurStep(m_nextStep);
            }

            switch (m_curStep)
            {
                case GameStep.None:
                    {
                        break;
                    }
                case GameStep.Init:
                    {
                        break;
                    }
                case GameStep.Preparing:
                    {
                        break;
                    }
                case GameStep.CountDownToStart:
                    {
                        break;
                    }
                case GameStep.Playing:
                    {
                        break;
                    }
            }
        }

        public GameStep GetCurrentStep()
        {
            return m_curStep;
        }

#region Events

        private Event.EventResult OnReplyTouchScreen(object eventData)
        {
            // Undoes the half speed set by OnGoal, because the replay is being cut short here.
            Time.timeScale = 1f;

            Services.Get<Event.EventManager>().SendEvent((int)EGameEvents.UI_Replay_End, null);

            SetCurStep(GameStep.Preparing);
            return null;
        }

        private Event.EventResult OnGoal(object data)
        {
            // A goal reported during Replay adds no score and leaves the step unchanged, but it
            // still slows time and schedules a timer whose callback takes OnNextRound's Replay
            // branch.
            if( m_curStep != GameStep.Replay )
            {
                var goalData = data as GameEvents.EventGoalData;
                Services.Get<MainGameDataManager>().ChangeTeamScore(goalData.GoalTeam, goalData.EarnScore);

                SetCurStep( GameStep.Scored );
            }

            Time.timeScale = 0.5f;

            m_nextRoundTimer = Services.Get<TimerManager>().Schedule(ON_GOAL_NEXT_ROUND_TIME, OnNextRound); //Next round, or end game

            return null;
        }

        void OnNextRound(Timer time)
        {
            if (this == null)
            {
                return;
            }
            
            Time.timeScale = 1f;

            // Replay → Preparing ends the replay UI first; Scored goes to Replay or Preparing; any
            // other step only gets its time scale restored.
            if( m_curStep == GameStep.Replay )
            {
                Services.Get<Event.EventManager>().SendEvent((int)EGameEvents.UI_Replay_End, null);
                SetCurStep( GameStep.Preparing );
            }
            else if( m_curStep == GameStep.Scored )
            {
                if (Services.Get<MatchVariablesDataObject>().ReplaySwitch)
                {
                    SetCurStep( GameStep.Replay );
                    // UI_Replay_Start is sent after the step is already Replay, so its listeners
                    // observe the Replay step.
                    Services.Get<Event.EventManager>().SendEvent((int)EGameEvents.UI_Replay_Start, null);
                }
                else
                {
                    SetCurStep( GameStep.Preparing );
                }
            }
        }

        private Event.EventResult OnCountDownOver(object eventData)
        {
            // Queued instead of set, so Playing starts on the next Update call.
            m_nextStep = GameStep.Playing;
            return null;
        }

        private Event.EventResult OnRemainTimeChanged(object eventData)
        {
            // The payload must be a boxed int; the cast throws for any other type.
            Services.Get<MainGameDataManager>().ChangeGameTime( (int)eventData );
            return null;
        }
        
        private Event.EventResult OnRequestOK(object eventData)
        {
            Services.Get<Event.EventManager>().SendEvent(EGameEvents.MainGame_Exit);
            return null;
        }

#endregion Events

    }
}
