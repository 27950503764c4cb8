/*
 * Runs the round flow of the flag mode, where a team scores by holding the flag. The server or a
 * single-player game is authoritative. It advances steps in Update, turns each second the holder's
 * team keeps the flag into score, and passes the flag on collisions. Other clients only mirror the
 * step, remaining time and flag holder that reach them as events. Step changes go through
 * SetCurStep, which fires OnCurStateChanged once per real change; callbacks mostly queue
 * m_nextStep, and Update applies it on its next call. Destroy removes the event subscriptions, and
 * the finalizer calls it too.
 */
using ELNONEX.Event;
using ri.MainGame;
using ELNONEX.Networking.Client;
using static ELNONEX.Networking.Messages.CaptureFlagMessage;
using ELNONEX.Networking.Messages;
using static ELNONEX.Networking.Messages.GamePlayerStats;
using ELNONEX.Networking.Server;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ELNONEX
{
    public class FlagGameFlowManager : IGameFlowManager
    {
        /// <summary>
        /// Counts the round time; on clients its remaining time is overwritten by the server's sync
        /// events.
        /// </summary>
        private RoundTimeMeter m_roundTimeMeter;
        
        private GameStep m_prevStep;
        private GameStep m_curStep;
        /// <summary>
        /// Step queued for the next Update; it equals m_curStep when nothing is pending.
        /// </summary>
        private GameStep m_nextStep;
        private GameEventListener m_eventListener;
        
        /// <summary>
        /// Car holding the flag on the authoritative side; null until the first capture, and never
        /// set on clients.
        /// </summary>
        private BulletVehicle m_flagOwner = null;
        /// <summary>
        /// Seconds each team has held the flag, summed in Update; their whole seconds become the
        /// team scores.
        /// </summary>
        private Dictionary<TeamType, float> m_holdingFlagTime = new Dictionary<TeamType, float>();
        
        /// <summary>
        /// Seconds since the flag last changed hands, grown only in Update on the authoritative
        /// side. While it is at or below m_protectedTime, collisions cannot move the flag, so a car
        /// that just took it cannot lose it straight back.
        /// </summary>
        private float m_currentProtectedTime;    //flag first spawnd to other car protected time
        private float m_protectedTime = 0.5f;

        public FlagGameFlowManager()
        {
            // Starting exactly at the limit keeps collisions ignored until the first Update adds
            // time, since the check uses less-or-equal.
            this.m_currentProtectedTime = m_protectedTime;
            m_holdingFlagTime[TeamType.Red] = 0;
            m_holdingFlagTime[TeamType.Blue] = 0;
            // The field is unsigned, so only zero reaches the 180-second fallback below.
            ushort roundTimeInSec = Services.Get<NetworkDataManager>().CustomMatch.matchTimeInSec;
            if (roundTimeInSec <= 0)
            {
                roundTimeInSec = 180;
            }
            m_roundTimeMeter = new RoundTimeMeter(roundTimeInSec);

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_CountDownOver, new EventListener.EventCallback(this.OnCountDownOver));
            // Only the authoritative side decides captures; clients take the step, time and
            // capture from network events instead.
            if (isValidRole())
            {
                m_eventListener.ListenForEvent(EGameEvents.Bullet_Vehicle_CollisionCar, new EventListener.EventCallback(this.OnCarCollision));
                m_eventListener.ListenForEvent(EGameEvents.MainGame_OnFlagFirstCapture, new EventListener.EventCallback(this.OnFlagFirstCapture));
            }
            else
            {
                m_eventListener.ListenForEvent(EGameEvents.MainGame_ServerGameStepChanged, new EventListener.EventCallback(this.OnServerGameStepChanged));
                m_eventListener.ListenForEvent(EGameEvents.NetworkClient_SyncTime,  new EventListener.EventCallback(this.OnSynGameTime));
                m_eventListener.ListenForEvent(EGameEvents.NetworkClient_OnCaptureFlag, new EventListener.EventCallback(this.OnCaptureFlag));
            }
            
            // Fires the Init branch at once if m_curStep differs from Init.
            SetCurStep(GameStep.Init);
        }
        ~FlagGameFlowManager()
        {
            Destroy();
        }
        /// <summary>
        /// Removes the listener built in the constructor; safe to reach again from the finalizer
        /// because it only checks for null.
        /// </summary>
        public void Destroy()
        {
            if (m_eventListener != null)
            {
                m_eventListener.Destroy();
            }
        }
        public void SetCurStep(GameStep newState)
        {
            m_prevStep = m_curStep;
            m_curStep = newState;

            // Resetting the queue drops any step queued before, so a branch of OnCurStateChanged
            // that wants a follow-up step writes m_nextStep after this line runs; calling with the
            // current step changes nothing else.
            m_nextStep = m_curStep;

            if (m_prevStep != m_curStep)
            {
                OnCurStateChanged();
            }
        }
        private void OnCurStateChanged()
        {
            EventManager evtManager = Services.Get<EventManager>();
            switch (m_curStep)
            {
                case GameStep.None:

                    break;
                case GameStep.Init:
                    {
                        // Resets the scoreboard to the configured round time. Then the server
                        // creates the ball, a single-player game queues Preparing, and a networked
                        // client calls SendMainGameCreated on the dedicated client.
                        evtManager.SendEvent(EGameEvents.Battle_ResetScoreBoard, new GameEventTypes.ResetScoreBoard() { gameTime = Services.Get<MainGameDataManager>().RoundTimeInSec });
                        if (Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server) // server
                        {
                            evtManager.SendEvent(EGameEvents.MainGame_CreateBall, null);
                        }
                        else
                        {
                            if (Services.Get<NetworkDataManager>().IsSinglePlayer())
                            {
                                m_nextStep = GameStep.Preparing;
                            }
                            else
                            {
                                Services.Get<DedicatedClient>().SendMainGameCreated();
                            }
                        }
                        break;
                    }
                case GameStep.Preparing:
                    {
                        // Preparing and PreGameOver act only on the authoritative side; on a
                        // client these steps arrive from the server and only broadcast
                        // CurStepChanged.
                        if (isValidRole())
                        {
                            // If time already ran out before this round, the countdown is skipped
                            // and the round heads to PreGameOver.
                            if (this.m_roundTimeMeter.IsOverTime)
                            {
                                m_nextStep = GameStep.PreGameOver;
                            }
                            else
                            {
                                this.m_nextStep = GameStep.CountDownToStart;
                            }
                        }
                        break;
                    }
                case GameStep.PreGameOver:
                    {
                        if (isValidRole())
                        {
                            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_PreGameOver);
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }

            // Sent after the branch for every real change, so listeners see this step even when
            // the branch queued another.
            evtManager.SendEvent(EGameEvents.MainGame_CurStepChanged, m_curStep);
        }
        public int TimePassed()
        {
            return m_roundTimeMeter.TimePassed;
        }
        public void Update(float deltaTime)
        {
            // Clients never advance steps, timers or scores here; they follow
            // OnServerGameStepChanged and OnSynGameTime.
            if (!isValidRole())
            {
                return;
            }
            m_currentProtectedTime += deltaTime;
            // Applies at most one queued step per Update.
            if (m_nextStep != m_curStep)
            {
                SetCurStep(this.m_nextStep);
            }

            switch (m_curStep)
            {
                case GameStep.Playing:
                    {
                        if (this.m_flagOwner != null)
                        {
                            // The holder's team gains the frame time; both scores are the
                            // truncated totals, e.g. Red at 12.7 s shows 12 while Blue at 0.4 s
                            // shows 0.
                            this.m_holdingFlagTime[m_flagOwner.TeamType] += deltaTime;

                            Services.Get<MainGameDataManager>().SetTeamScore(TeamType.Blue, (int)this.m_holdingFlagTime[TeamType.Blue]);
                            Services.Get<MainGameDataManager>().SetTeamScore(TeamType.Red, (int)this.m_holdingFlagTime[TeamType.Red]);
                            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_RefreshInGameBoard);
                        }

                        m_roundTimeMeter.Update(deltaTime);
                        if (m_roundTimeMeter.RemainTime <= 0)
                        {
                            // On a tie the round runs on past zero until the scores differ; then
                            // the server queues PreGameOver while a single-player game ends at
                            // once.
                            if (!Services.Get<MainGameDataManager>().IsEqualScores())
                            {
                                if (Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server) // server
                                {
                                    m_nextStep = GameStep.PreGameOver;
                                }
                                else if (Services.Get<NetworkDataManager>().IsSinglePlayer())
                                {
                                    GameOver();
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Marks GameOver, fires the game-over events in order, then sends per-team stats built
        /// from connected cars plus players who disconnected.
        /// </summary>
        private void GameOver()
        {
            SetCurStep(GameStep.GameOver);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameOverOnServer);
            Services.Get<AccoladeManager>().OnCheckMvp();
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_GameOverBeforeSendData);
            BulletVehicle[] blueTeams = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Blue);
            BulletVehicle[] redTeams = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Red);

            GamePlayerStats.Data sendData;
            sendData = new GamePlayerStats.Data();
            List<GamePlayerStats.PlayerData> blueStats = new List<GamePlayerStats.PlayerData>();
            List<GamePlayerStats.PlayerData> redStats = new List<GamePlayerStats.PlayerData>();
            for (int i = 0; i < blueTeams.Length; ++i )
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
        public GameStep GetCurrentStep()
        {
            return m_curStep;
        }

        //------------------------------event callback function-----------------------------//

        private EventResult OnServerGameStepChanged(object eventData)
        {
            // Client side: adopts the server's step immediately instead of queuing it; the role
            // checks in OnCurStateChanged keep the client from acting on server-only branches.
            SetCurStep((GameStep)eventData);
            return null;
        }
        private EventResult OnCountDownOver(object eventData)
        {
            // Queued, so Playing starts on the next Update.
            m_nextStep = GameStep.Playing;
            return null;
        }
        private EventResult OnFlagFirstCapture(object eventData)
        {
            // A null payload casts to null and is caught below.
            var vehicle = (BulletVehicle)eventData;
            if (null == vehicle)
            {
                RiDebug.LogError("vehicle obj is null");
                return null;
            }
            this.m_flagOwner = vehicle;
            SendCaptureMsgToClient(0, vehicle.playerId);
            // Opens the protection window so the first holder keeps the flag for at least
            // m_protectedTime.
            m_currentProtectedTime = 0;
            return null;
        }
        private void SendCaptureMsgToClient(byte ownerId, byte captureId)
        {
            // Only a server broadcasts; a single-player game sends nothing.
            if (Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server)
            {
                CaptureFlagMessage.Data data;
                data = new CaptureFlagMessage.Data();
                data.ownerPlayerId = ownerId;
                data.capturePlayerId = captureId;
                Services.Get<DedicatedServer>().NetLayerObj.SendCaptureFlag(data);
            }
        }
        // client only
        private EventResult OnSynGameTime(object eventData)
        {
            // Client side: replaces the local remaining time with the server's value.
            m_roundTimeMeter.SetRemainTime((int)eventData);
            return null;
        }
        // client only
        private EventResult OnCaptureFlag(object eventData)
        {
            CaptureFlagMessage.Data capFlagData = (CaptureFlagMessage.Data)eventData;
            // Clients keep no m_flagOwner; they only point the flag at the capturing car.
            GameVehicle vehicle = Services.Get<GameVehicleManager>().GetGameVehicle(capFlagData.capturePlayerId);
            if (vehicle == null)
            {
                RiDebug.LogErrorFormat("vehicle id = {0} is null", capFlagData.capturePlayerId);
                return null;
            }
            Services.Get<MainGameDataManager>().Flag.SetTargetTeam(vehicle.bulletVehicle);
            return null;
        }

        private EventResult OnCarCollision(object eventData)
        {
            // Example: with a 0.5 s window, a collision 0.3 s after a change of hands is ignored,
            // one at 0.6 s is handled.
            if (m_currentProtectedTime <= m_protectedTime)
            {
                return null;
            }
            GameEventTypes.CollsionCarData collsionData = (GameEventTypes.CollsionCarData)eventData;
            // Only a collision whose source is the current holder passes the flag, to the
            // destination car; any other collision is ignored.
            if (m_flagOwner != collsionData.collisionSourceObj)
            {
                return null;
            }
            // The message carries the old holder's id, so it is sent before m_flagOwner is
            // replaced.
            SendCaptureMsgToClient(this.m_flagOwner.playerId, collsionData.collsionDestObj.playerId);
            this.m_flagOwner = collsionData.collsionDestObj;
            Services.Get<MainGameDataManager>().Flag.SetTargetTeam(this.m_flagOwner);
            m_currentProtectedTime = 0;
            return null;
        }

        private bool isValidRole()
        {
            var networkDataMgr = Services.Get<NetworkDataManager>();
            // True for the authoritative side: a server or a single-player game.
            return networkDataMgr.roleType == NetworkDataManager.RoleType.Server || networkDataMgr.IsSinglePlayer();
        }
    }
}
