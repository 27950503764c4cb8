/*
 * Runs the flow of a local match against AI. Steps go from Init through Preparing and
 * CountDownToStart to Playing; after each goal they pass through Scored and, if replays are on,
 * Replay, then back to Preparing until GameOver. Events drive most changes: a goal scores, halves
 * Time.timeScale and schedules OnNextRound three seconds later, while a touch during the replay
 * skips it. Running out of time arrives as MainGame_RemainTimeChanged. It ends the match at once
 * if the ball is on the ground, or sets m_isGameOver so the next ball landing ends it. Equal
 * scores outside the tutorial keep play going, and GameOver awards victory points and sends the
 * match stats.
 */
using System.Collections.Generic;
using ELNONEX.Event;
using ri.MainGame;
using static ELNONEX.RB.Enums;
using ELNONEX.RB.Data;
using ELNONEX.Service;
using ELNONEX.Utils;
using UnityEngine;
using ELNONEX.Networking.Messages;
using static ELNONEX.Networking.Messages.GamePlayerStats;

namespace ELNONEX
{
    public class FreePlayWithAIGameFlowManager : IGameFlowManager
    {
        /// <summary>
        /// Delay in seconds between a goal and OnNextRound.
        /// </summary>
        const float ON_GOAL_NEXT_ROUND_TIME = 3f;
        /// <summary>
        /// Next-round timer scheduled by OnGoal; Preparing removes it so it cannot fire into a
        /// later round.
        /// </summary>
        private Timer m_nextRoundTimer;
        private GameEventListener m_eventListener;

        /// <summary>
        /// Team index 0 and 1 mapped to their position slots, filled by InitTeamPos.
        /// </summary>
        private Dictionary<int, List<int>> m_teamPos = new Dictionary<int, List<int>>();
        private GameStep m_prevStep;
        private GameStep m_curStep;
        private GameStep m_nextStep;
        private TimeRemainingEffect m_timeRemainingEffect;
        private RoundTimeMeter m_roundTimeMeter;
        /// <summary>
        /// Set when time ran out while the ball was off the ground, so the next landing ends the
        /// match; Preparing and a tied landing clear it.
        /// </summary>
        private bool m_isGameOver;
        /// <summary>
        /// Set once a looping replay starts; OnGoal ignores goals until Preparing clears it.
        /// </summary>
        private bool m_isLoopReplay;

        public FreePlayWithAIGameFlowManager()
        {
            this.m_timeRemainingEffect = new TimeRemainingEffect();
            // A round time of zero or less falls back to 180 seconds.
            int roundTimeInSec = Services.Get<MainGameDataManager>().RoundTimeInSec;
            if (roundTimeInSec <= 0)
            {
                roundTimeInSec = 180;
            }
            m_roundTimeMeter = new RoundTimeMeter(roundTimeInSec);

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, new EventListener.EventCallback(this.OnGoal), 99);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownOver, new EventListener.EventCallback(this.OnCountDownOver));
            m_eventListener.ListenForEvent(EGameEvents.MainGame_RemainTimeChanged, new EventListener.EventCallback(this.OnRemainTimeChanged));
            m_eventListener.ListenForEvent(EGameEvents.MainGame_ReplayTouchScreen, new EventListener.EventCallback(this.OnReplyTouchScreen));
            m_eventListener.ListenForEvent(EGameEvents.Replay_LoopStart, (object eventData) => {
                m_isLoopReplay = true;
                return null; 
            });
            m_eventListener.ListenForEvent(EGameEvents.MainGame_DebugWin, new EventListener.EventCallback(this.OnDebugGameOverWin));
            m_eventListener.ListenForEvent(EGameEvents.MainGame_DebugLose, new EventListener.EventCallback(this.OnDebugGameOverLose));
            m_eventListener.ListenForEvent(EGameEvents.MainGame_BallCollisonGround, new EventListener.EventCallback(this.OnBallCollisonGround));
            m_eventListener.ListenForEvent(EGameEvents.NewsCenter_RequestOK, new EventListener.EventCallback(this.OnRequestOK));

            // The Init branch queues Preparing, so the match begins over the first Updates.
            SetCurStep(GameStep.Init);
        }

        /// <summary>
        /// Finishes a match whose time ran out while the ball was in the air: the game ends when
        /// the ball lands. Outside the tutorial, if the scores are equal on landing, the pending end
        /// is dropped and play carries on as overtime.
        /// </summary>
        private EventResult OnBallCollisonGround(object eventData)
        {
            if (!FtueStatus.ShouldStart() && Services.Get<MainGameDataManager>().IsEqualScores())
            {
                m_isGameOver = false;
                return null;
            }
            // A landing with no pending end does nothing.
            if (m_isGameOver)
            {
                m_isGameOver = false;
                GameOver();
                SetCurStep(GameStep.GameOver);
            }

            return null;
        }

        public int TimePassed()
        {
            return m_roundTimeMeter.TimePassed;
        }
        /// <summary>
        /// Each field is nulled after it is destroyed, so the finalizer's later call does nothing.
        /// </summary>
        public void Destroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
                m_eventListener = null;
            }
            if (this.m_timeRemainingEffect != null)
            {
                this.m_timeRemainingEffect.Destroy();
                this.m_timeRemainingEffect = null;
            }
        }

        ~FreePlayWithAIGameFlowManager()
        {
            Destroy();
        }

        public void SetCurStep(GameStep newState)
        {
            m_prevStep = m_curStep;
            m_curStep = newState;

            // Resetting the queue drops any step queued before; branches of OnCurStateChanged that
            // queue a step write m_nextStep after this line runs.
            m_nextStep = m_curStep;

            if (m_prevStep != m_curStep)
            {
                OnCurStateChanged();
            }
        }
        private void OnCurStateChanged()
        {
            RiDebug.Log("OnCurStateChanged m_curStep = " + m_curStep);
            EventManager evtManager = Services.Get<EventManager>();

            switch (m_curStep)
            {
                case GameStep.None:

                    break;
                case GameStep.Init:
                    {
                        evtManager.SendEvent(EGameEvents.Battle_ResetScoreBoard, new GameEventTypes.ResetScoreBoard() { gameTime = Services.Get<MainGameDataManager>().RoundTimeInSec });
                        
                        // Init resets the scoreboard, sends NewsCenter_RequestTrigger with false,
                        // and queues Preparing for the next Update.
                        Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_RequestTrigger, false);
                        m_nextStep = GameStep.Preparing;
                        break;
                    }
                case GameStep.Preparing:
                    {
                        // Every new round clears a pending end and the replay-loop flag.
                        m_isGameOver = false;
                        m_isLoopReplay = false;
                        if (m_roundTimeMeter.IsOverTime)
                        {
                            // GameOver runs before the step change because it returns early once
                            // the step is already GameOver.
                            GameOver();
                            SetCurStep(GameStep.GameOver);
                        }
                        else
                        {
                            // Drops a goal's next-round timer, e.g. when a touch skipped the
                            // replay before the three seconds were up.
                            if (m_nextRoundTimer != null)
                            {
                                Services.Get<TimerManager>().Remove(m_nextRoundTimer);
                            }
                            m_nextStep = GameStep.CountDownToStart;
                            evtManager.SendEvent(EGameEvents.MainGame_PreCountDown);
                        }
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
                default:
                    {
                        break;
                    }
            }

            // Sent after the branch with whatever m_curStep holds by then.
            evtManager.SendEvent(EGameEvents.MainGame_CurStepChanged, m_curStep);
        }

        public void InitTeamPos()
        {
            // Rebuilds the map for both teams; with a TEAM_POS_NUM of 3, each team gets [0, 1, 2].
            m_teamPos.Clear();
            NetworkDataManager nwDataMgr = Services.Get<NetworkDataManager>();
            for (int i = 0; i < 2; ++i)
            {
                m_teamPos[i] = new List<int>();
                for (int j = 0; j < nwDataMgr.TEAM_POS_NUM; ++j)
                {
                    m_teamPos[i].Add(j);
                }
            }
        }
        public void Update(float deltaTime)
        {
            // Applies a step queued by a callback or by OnCurStateChanged.
            if (m_nextStep != m_curStep)
            {
                SetCurStep(this.m_nextStep);
            }

            switch (m_curStep)
            {
                case GameStep.Playing:
                    {
                        m_roundTimeMeter.Update(deltaTime);
                        // In career mode without overtime, the match ends the moment the meter
                        // runs out, whatever the scores or the ball; other modes end through
                        // OnRemainTimeChanged.
                        if (m_roundTimeMeter.IsOverTime && Services.Get<CareerModeService>().IsCareerMode() && !Services.Get<CareerModeService>().HasOverTime)
                        {
                            GameOver();
                            SetCurStep(GameStep.GameOver);
                        }
                        break;
                    }
            }
        }
        public GameStep GetCurrentStep()
        {
            return m_curStep;
        }

        //------------------------------event callback function-----------------------------//
        private EventResult OnDebugGameOverWin(object data)
        {
            // Passes 99 to one team's score and 0 to the other, chosen by the player's side, then
            // ends the match at once.
            if (Services.Get<MainGameDataManager>().m_RealPlayerTeamType == TeamType.Blue)
            {
                Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Red, 99);
                Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Blue, 0);
            }
            else
            {
                Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Red, 0);
                Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Blue, 99);
            }
            GameOver();
            SetCurStep(GameStep.GameOver);
            return null;
        }

        private EventResult OnDebugGameOverLose(object data)
        {
            // Same as OnDebugGameOverWin with the two values swapped.
            if (Services.Get<MainGameDataManager>().m_RealPlayerTeamType == TeamType.Blue)
            {
                Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Red, 0);
                Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Blue, 99);
            }
            else
            {
                Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Red, 99);
                Services.Get<MainGameDataManager>().ChangeTeamScore(TeamType.Blue, 0);
            }
            GameOver();
            SetCurStep(GameStep.GameOver);
            return null;
        }

        private EventResult OnReplyTouchScreen(object eventData)
        {
            // Undoes the slow motion set by OnGoal before skipping the replay; Preparing then
            // removes the pending next-round timer.
            Time.timeScale = 1f;
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReplaySkip, null);
            SetCurStep(GameStep.Preparing);
            return null;
        }

        private EventResult OnGoal(object data)
        {
            // Goals shown by a looping replay neither score nor schedule anything.
            if (m_isLoopReplay)
            {
                return null;
            }
            // A goal during the Replay step does not score again but still slows time and
            // reschedules the timer, so OnNextRound then skips the replay and starts the next
            // round.
            if (m_curStep != GameStep.Replay)
            {
                GameEvents.EventGoalData eventGoalData = data as GameEvents.EventGoalData;

                Services.Get<MainGameDataManager>().ChangeTeamScore(eventGoalData.GoalTeam, eventGoalData.EarnScore);
                SetCurStep(GameStep.Scored);

                BulletVehicle bulletVehicle = Services.Get<GameVehicleManager>().GetBulletVehicle(eventGoalData.hitCarPlayerId);
                // Stats are recorded only when the hitting car's name matches the local player's
                // display name; if that car is on the scoring team it counts as a goal, otherwise
                // as an own goal.
                if (null != bulletVehicle && bulletVehicle.m_StatsData.name == Services.Get<PlayerManager>().GetLocalPlayer().GetProfile().appDisplayName)
                {
                    if (bulletVehicle.TeamType == eventGoalData.GoalTeam)
                    {
                        Services.Get<CountlyService>().RecordGoalsScored();
                    }
                    else
                    {
                        Services.Get<CountlyService>().RecordOwnGoalsScored();
                    }

                }
            }

            // Half speed lasts until OnNextRound or a replay touch sets it back to 1.
            Time.timeScale = 0.5f;
            m_nextRoundTimer = Services.Get<TimerManager>().Schedule(ON_GOAL_NEXT_ROUND_TIME, new Timer.OnTimerUp(this.OnNextRound));
            return null;
        }

        private void OnNextRound(Timer time)
        {
            if (this == null)
            {
                return;
            }

            // In steps other than Replay and Scored, this only restores normal speed.
            Time.timeScale = 1;
            if (m_curStep == GameStep.Replay)
            {
                Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_ReplaySkip, null);
                SetCurStep(GameStep.Preparing);
            }
            else if (m_curStep == GameStep.Scored)
            {
                // After a goal, the replay switch decides between showing the replay and going
                // straight to the next round.
                if (Services.Get<MatchVariablesDataObject>().ReplaySwitch)
                {
                    SetCurStep(GameStep.Replay);
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_Replay);
                }
                else
                {
                    SetCurStep(GameStep.Preparing);
                }
            }
        }

        private EventResult OnCountDownOver(object eventData)
        {
            // Queued, so Playing starts on the next Update.
            m_nextStep = GameStep.Playing;
            return null;
        }
        private EventResult OnRemainTimeChanged(object eventData)
        {
            Services.Get<MainGameDataManager>().ChangeGameTime((int)eventData);
            int remainTime = (int)eventData;
            if (remainTime <= 0)
            {
                MainGameDataManager mainGameDataMgr = Services.Get<MainGameDataManager>();
                // In the tutorial, time running out ends the match even on a tie; elsewhere a tie
                // leaves play running with no end pending.
                if (FtueStatus.ShouldStart())
                {
                   // Ends only with the ball on the ground; while it is in the air,
                   // OnBallCollisonGround finishes the match on landing.
                   if (mainGameDataMgr.Ball.CheckIsOnGround())
                   {
                       GameOver();
                       SetCurStep(GameStep.GameOver);
                   }
                    else
                   {
                       m_isGameOver = true;
                   }
                }
                else
                {
                    if (!mainGameDataMgr.IsEqualScores())
                    {
                        if (mainGameDataMgr.Ball.CheckIsOnGround())
                        {
                            GameOver();
                            SetCurStep(GameStep.GameOver);
                        }
                        else
                        {
                            m_isGameOver = true;
                        }
                    }
                }

            }
            return null;
        }

        private EventResult OnRequestOK(object eventData)
        {
            Services.Get<EventManager>().SendEvent(EGameEvents.NewsCenter_ClearRedDot);
            return null;
        }

        private void GameOver()
        {
            // Stops a second end, e.g. a debug event after time ran out; callers run this before
            // SetCurStep(GameOver) so the guard does not block them.
            if (m_curStep == GameStep.GameOver)
            {
                return;
            }
            // Victory points go out before the game-over events, then stats from connected cars
            // and disconnected players are sent.
            CalculateVictoryPoint();
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameOverOnServer);
            Services.Get<AccoladeManager>().OnCheckMvp();
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameOverBeforeSendData);
            BulletVehicle[] blueTeams = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Blue);
            BulletVehicle[] redTeams = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Red);

            GamePlayerStats.Data sendData;
            sendData = new GamePlayerStats.Data();
            List<GamePlayerStats.PlayerData> blueStats = new List<GamePlayerStats.PlayerData>();
            List<GamePlayerStats.PlayerData> redStats = new List<GamePlayerStats.PlayerData>();
            for (int i = 0; i < blueTeams.Length; ++i)
            {
                blueStats.Add(blueTeams[i].m_StatsData);
            }
            for (int i = 0; i < redTeams.Length; ++i)
            {
                redStats.Add(redTeams[i].m_StatsData);
            }
            blueStats.AddRange(Services.Get<GameVehicleManager>().GetPlayerDataDisconnect(TeamType.Blue));
            redStats.AddRange(Services.Get<GameVehicleManager>().GetPlayerDataDisconnect(TeamType.Red));
            sendData.blueStats = blueStats.ToArray();
            sendData.redStats = redStats.ToArray();
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_SendMatchData, sendData);
        }

        private void ShowGetRewardUi()
        {
            // Reports the finished training tutorial for the current game mode, then opens a
            // dialogue popup.
            Services.Get<SocialManager>().OnTrainingFtueCompleted(Services.Get<NetworkDataManager>().GameMode);

            PopupManager.Instance.LoadDialoguePopup((DialoguePopup p_popup) => 
            {
                // As the last sibling, the popup draws over the other UI under the same parent.
                p_popup.transform.SetAsLastSibling();
                p_popup.SetTitleText(LocalizationManager.Localize(39));
                p_popup.SetBodyText(LocalizationManager.Localize(40));
            }, false);
        }

        private void CalculateVictoryPoint()
        {
            // The higher-scoring team's cars get VICTOR and the other team's PARTICIPANT, e.g.
            // Blue 3 and Red 1 make Blue VICTOR; on a tie everyone gets PARTICIPANT. Only cars
            // returned by GetCarsByTeam are awarded, whereas GameOver's stats also list
            // disconnected players.
            MainGameDataManager mainGameDataMgr = Services.Get<MainGameDataManager>();
            BulletVehicle[] blueTeams = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Blue);
            BulletVehicle[] redTeams = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Red);
            int redTeamScore = mainGameDataMgr.GetTeamScore(TeamType.Red);
            int blueTeamScore = mainGameDataMgr.GetTeamScore(TeamType.Blue);
            if (blueTeamScore > redTeamScore)
            {
                for (int i = 0; i < blueTeams.Length; ++i)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.VictoryPoint_Achievement, new AchievementStatsData(blueTeams[i], AchievementSettings.AchievementType.VICTOR));
                }
                for (int i = 0; i < redTeams.Length; ++i)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.VictoryPoint_Achievement, new AchievementStatsData(redTeams[i], AchievementSettings.AchievementType.PARTICIPANT));
                }
            }
            else if (blueTeamScore < redTeamScore)
            {
                for (int i = 0; i < blueTeams.Length; ++i)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.VictoryPoint_Achievement, new AchievementStatsData(blueTeams[i], AchievementSettings.AchievementType.PARTICIPANT));
                }
                for (int i = 0; i < redTeams.Length; ++i)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.VictoryPoint_Achievement, new AchievementStatsData(redTeams[i], AchievementSettings.AchievementType.VICTOR));
                }
            }
            else
            {
                for (int i = 0; i < blueTeams.Length; ++i)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.VictoryPoint_Achievement, new AchievementStatsData(blueTeams[i], AchievementSettings.AchievementType.PARTICIPANT));
                }
                for (int i = 0; i < redTeams.Length; ++i)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.VictoryPoint_Achievement, new AchievementStatsData(redTeams[i], AchievementSettings.AchievementType.PARTICIPANT));
                }
            }
        }

        private bool CheckPassCriterion()
        {
            MainGameDataManager mainGameDataMgr = Services.Get<MainGameDataManager>();
            int redTeamScore = mainGameDataMgr.GetTeamScore(TeamType.Red);
            int blueTeamScore = mainGameDataMgr.GetTeamScore(TeamType.Blue);
            // True only when Red leads strictly; a tie fails.
            return redTeamScore > blueTeamScore;
        }

        private string GetFtueEndMsg(bool p_pass)
        {
            // Picks the localized message for a pass or a fail.
            return p_pass ? LocalizationManager.Localize(1038) : LocalizationManager.Localize(1290);
        }
    }
}
