/*
 * Runs a round-based match on the server. A goal outside a replay updates the score, syncs it to
 * clients, moves to Scored and slows time to half speed. A timer then starts the replay, and the
 * replay's end, or a skip by every client, returns to Preparing. When time runs out with unequal
 * scores, the game ends once the ball is on the ground.
 */
using UnityEngine;
using System.Collections.Generic;
using ELNONEX.Utils;
using ELNONEX.Event;
using static ELNONEX.RB.Enums;
using ELNONEX.Networking.Server;
using ELNONEX.Networking.Messages;

namespace ELNONEX
{
    public class BulletGameServerFlowManager : BaseServerFlowManager
    {
        const float ON_GOAL_NEXT_ROUND_TIME = 3f;
        Timer m_nextRoundTimer = null;
        int m_numClientSkipReplay = 0;
        Timer m_replayTimer;
        float m_startRoundTime;
        public BulletGameServerFlowManager() : base( Services.Get<ELNONEX.Networking.Server.DedicatedServer>().StartBattleData.roundTimeInSec )
        {
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, OnGoal, 99 );
            m_eventListener.ListenForEvent(EGameEvents.NetworkServer_ClientSkipReplay, OnClientSkipReplay );
            m_eventListener.ListenForEvent(EGameEvents.MainGame_BallCollisonGround, OnBallCollisonGround);
        }
        /// <summary>
        /// The finalizer also calls Destroy; Destroy checks for null, so a second call does
        /// nothing.
        /// </summary>
        ~BulletGameServerFlowManager()
        {
            Destroy();
        }

        public override void OnCurStateChanged()
        {
            switch (m_curStep)
            {
                case GameStep.Preparing:
                    {
                        // Records when the round started, for the replay length, and cancels any
                        // next-round timer still pending from the last goal.
                        m_startRoundTime = Time.time;
                        if (m_nextRoundTimer != null)
                        {
                            Services.Get<TimerManager>().Remove(m_nextRoundTimer);
                        }

                        m_numClientSkipReplay = 0;
                        break;
                    }
            }
            base.OnCurStateChanged();
        }

        public override void OnTimeout()
        {
            base.OnTimeout();
            // With equal scores nothing happens, so play continues past zero. Otherwise a grounded
            // ball ends the game now, and a ball in the air sets m_isGameOver so that the next
            // ground contact ends it. This runs on every frame while Playing at zero time.
            if (!Services.Get<MainGameDataManager>().IsEqualScores())
            {
                if (Services.Get<MainGameDataManager>().Ball.CheckIsOnGround())
                {
                    m_nextStep = GameStep.PreGameOver;
                }
                else
                {
                    m_isGameOver = true;
                }
            }
        }

        EventResult OnBallCollisonGround(object eventData)
        {
            
            // Equal scores clear any pending game over.
            if (Services.Get<MainGameDataManager>().IsEqualScores())
            {
                m_isGameOver = false;
                return null;
            }

            if (m_isGameOver)
            {
                m_nextStep = GameStep.PreGameOver;
                m_isGameOver = false;
            }
            return null;
        }

        EventResult OnClientSkipReplay(object eventData)
        {
            m_numClientSkipReplay++;
            // Every skip event adds one, whichever client sent it, and the replay ends early once
            // the count reaches the connected client count.
            if (m_numClientSkipReplay >= Services.Get<DedicatedServer>().ClientCount())
            {
                if (m_replayTimer != null)
                {
                    Services.Get<TimerManager>().Remove(m_replayTimer);
                    m_replayTimer = null;
                }

                ReplayEnd(null);
            }
            return null;
        }

        void ReplayEnd(Timer timer)
        {
            // Ignored outside Replay, so the skip path and the timer cannot both end the same
            // replay.
            if (m_curStep != GameStep.Replay) return;

            Time.timeScale = 1.0f;
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameReset);
            Services.Get<MainGameDataManager>().IsReplay = false;
            SetCurStep(GameStep.Preparing);
        }

        EventResult OnGoal(object data)
        {
            if (m_curStep != GameStep.Replay)
            {
                GameEvents.EventGoalData goalData = data as GameEvents.EventGoalData;
                Services.Get<MainGameDataManager>().ChangeTeamScore(goalData.GoalTeam, goalData.EarnScore);

                SyncGoal.Data evtData = new SyncGoal.Data();
                // EarnScore is narrowed to a byte for the network message.
                evtData.EarnScore = (byte)goalData.EarnScore;
                evtData.ExplosionPosition = goalData.ExplosionPosition;
                evtData.GoalTeam = goalData.GoalTeam;
                evtData.hitCarPlayerId = goalData.hitCarPlayerId;
                Services.Get<DedicatedServer>().SendSyncGoal( evtData );
                SetCurStep( GameStep.Scored );
            }

            // This runs for every goal, even during a replay, and each goal schedules a fresh
            // next-round timer; OnNextRound ignores a timer that fires outside Scored.
            Time.timeScale = 0.5f;
            float timePassedInThisRound = Time.time - m_startRoundTime;
            m_nextRoundTimer = Services.Get<TimerManager>().Schedule(ON_GOAL_NEXT_ROUND_TIME, OnNextRound, timePassedInThisRound);
            return null;
        }

        void OnNextRound(Timer timer)
        {
            if (this == null) return;
            Time.timeScale = 1f;

            if (m_curStep == GameStep.Scored)
            {
                SetCurStep(GameStep.Replay);
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReplayStart);
                Services.Get<MainGameDataManager>().IsReplay = true;

                // 重播时间
                float timePassedInThisRound = (float)timer.Data;
                // Replays at most the debug ReplayTime of the round, then adds 1.5 s. With 10 s
                // played and a ReplayTime of 6, the replay timer is 7.5 s; with 4 s played, it is
                // 5.5 s.
                float replayTime = timePassedInThisRound < Services.Get<DebugDataManager>().DebugData.ReplayTime ? timePassedInThisRound : Services.Get<DebugDataManager>().DebugData.ReplayTime;
                float totalReplayTime = replayTime + ON_GOAL_NEXT_ROUND_TIME - 1.5f;
                m_replayTimer = Services.Get<TimerManager>().Schedule(totalReplayTime, ReplayEnd);
            }
        }

    }
}
