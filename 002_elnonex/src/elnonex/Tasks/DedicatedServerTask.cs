/*
 * Runs the server side of a match. Update drives the DedicatedServer each frame. Event handlers
 * forward game step changes, remaining time, crashes and respawns to clients over its net layer.
 * On a client scoreboard request, and again before game over, the task recomputes car scores and
 * points from the team goal counts and raises accolade events. It then sends per-player stats for
 * live and disconnected players, tagged with each client's apiUserId. A crash freezes and disables
 * the crashed car, and a TimerManager callback later runs CarRespawn to bring it back.
 */
using System.Collections.Generic;
using ri.MainGame;
using static ELNONEX.RB.Enums;
using ELNONEX.RB;
using ELNONEX.RB.Data;
using ELNONEX.Networking.Client;
using ELNONEX.Networking.Messages;
using ELNONEX.Networking.Server;
using ELNONEX.StateManagement;
using ELNONEX.Utils;
using UnityEngine;
using ELNONEX.Event;

namespace ELNONEX.Tasks
{
    public class DedicatedServerTask : Task
    {
        /// <summary>
        /// Last remaining time that was forwarded; -1 lets the first real value through.
        /// </summary>
        private int previousGameTime = -1;

        public DedicatedServerTask()
        {
            ListenForEvent(EGameEvents.MainGame_RemainTimeChanged,                  OnRemainTimeChanged,         false, 0);

            ListenForEvent(EGameEvents.MainGame_GameStepChanged,                    HandleGameStepChanged,      false, 0);

            ListenForEvent(EGameEvents.MainGame_PreGameOver,                        OnPreGameOver,              false, 200);

            ListenForEvent(EGameEvents.NetworkServer_ClientScoreboardRequset,       OnScoreboardInfo,           false, 0);

            ListenForEvent(EGameEvents.MainGame_ServerCarCrash,                     OnVehicleCrash,             false, 0);
        }

        public override void Pause()
        {

        }

        public override void Resume()
        {

        }

        public override void Show(bool show)
        {

        }

        public override void Update(float deltaTime)
        {
            // Nothing is driven when no DedicatedServer is registered.
            DedicatedServer server = Services.Get<DedicatedServer>();

            if (null != server)
            {
                server.Update();
            }
        }

        /// <summary>
        /// Parameters are orange first, then blue, and callers pass the Red team's goals as orange.
        /// Blue wins only with strictly more goals, so a tie takes the orange-wins branch. The
        /// winner gets score_win + goals*per_goal_score + |diff|*per_goal_diff, and the loser gets
        /// score_lose + goals*per_goal_score. All cars on one team get the same score and
        /// pointsEarned.
        /// </summary>
        private void CalculateMatchScores(int p_orangeScore, int p_blueScore)
        {
            MainGameDataManager gameDataMgr = Services.Get<MainGameDataManager>();
            BulletVehicle[] blueCarsArray = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Blue);
            // Red-team cars are treated as the orange side throughout this class.
            BulletVehicle[] orangeCarsArray = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Red);
            StadiumResData sData = gameDataMgr.m_MatchSetting;
            // Without match settings, no car stats are touched.
            if (null == sData)
            {
                RiDebug.LogError("Bad stadium data!");
                return;
            }
            if (p_blueScore > p_orangeScore)
            {
                RiDebug.Log("blue won");

                // E.g. score_win 100, per_goal_score 10, per_goal_diff 5 and score_lose 20: a 3-1
                // blue win gives blue 100 + 30 + 10 = 140 and orange 20 + 10 = 30.
                ushort blueScore = (ushort)(sData.score_win + (p_blueScore * sData.per_goal_score) + (Mathf.Abs(p_blueScore - p_orangeScore)) * sData.per_goal_diff);
                ushort orangeScore = (ushort)(sData.score_lose + p_orangeScore * sData.per_goal_score);

                // pointsEarned adds the same terms as score in two steps, each cast to ushort, so
                // in the example it is also 140.
                ushort bluePointsEarned = (ushort)(p_blueScore * gameDataMgr.m_MatchSetting.per_goal_score);
                bluePointsEarned += (ushort)((Mathf.Abs(p_blueScore - p_orangeScore)) * sData.per_goal_diff + sData.score_win);

                if (null != blueCarsArray)
                {
                    for (int i = 0; i < blueCarsArray.Length; i++)
                    {
                        // A null entry is logged and skipped; the other cars still get their
                        // values.
                        if (null == blueCarsArray[i])
                        {
                            RiDebug.LogWarning("Got bad stats data for blue!");
                        }
                        else
                        {
                            blueCarsArray[i].m_StatsData.score = blueScore;
                            blueCarsArray[i].m_StatsData.pointsEarned = bluePointsEarned;
                        }
                    }
                }

                ushort orangePointsEarned = (ushort)(p_orangeScore * sData.per_goal_score);
                orangePointsEarned += (ushort)(sData.score_lose);
                if (null != orangeCarsArray)
                {
                    for (int i = 0; i < orangeCarsArray.Length; i++)
                    {
                        if (null == orangeCarsArray[i])
                        {
                            RiDebug.LogWarning("Got bad stats data for orange!");
                        }
                        else
                        {
                            orangeCarsArray[i].m_StatsData.score = orangeScore;
                            orangeCarsArray[i].m_StatsData.pointsEarned = orangePointsEarned;
                        }
                    }
                }
            }
            else
            {
                RiDebug.Log("orange won");
                // These are the same formulas with the sides swapped. For a 2-2 tie with the
                // numbers above, orange gets 100 + 20 + 0 = 120 and blue gets 20 + 20 = 40. Values
                // are computed as int and cast to ushort on assignment, which keeps only the low
                // 16 bits.
                int blueScore = sData.score_lose + p_blueScore * sData.per_goal_score;
                int orangeScore = sData.score_win + p_orangeScore * sData.per_goal_score + Mathf.Abs(p_blueScore - p_orangeScore) * sData.per_goal_diff;
                int orangePointsEarned = p_orangeScore * sData.per_goal_score;
                orangePointsEarned += Mathf.Abs(p_blueScore - p_orangeScore) * sData.per_goal_diff + sData.score_win;
                // Each entry is null-checked on its own; matched cars get the cast values.
                for (int i = 0; i < orangeCarsArray.Length; i++)
                {
                    if (null == orangeCarsArray[i])
                    {
                        RiDebug.LogWarning("Got bad stats data for orange!");
                    }
                    else
                    {
                        orangeCarsArray[i].m_StatsData.score = (ushort)orangeScore;
                        orangeCarsArray[i].m_StatsData.pointsEarned = (ushort)orangePointsEarned;
                    }
                }

                int bluePointsEarned = p_blueScore * gameDataMgr.m_MatchSetting.per_goal_score;
                bluePointsEarned += gameDataMgr.m_MatchSetting.score_lose;
                for (int i = 0; i < blueCarsArray.Length; i++)
                {
                    if (null == blueCarsArray[i])
                    {
                        RiDebug.LogWarning("Got bad stats data for blue!");
                    }
                    else
                    {
                        blueCarsArray[i].m_StatsData.score = (ushort)blueScore;
                        blueCarsArray[i].m_StatsData.pointsEarned = (ushort)bluePointsEarned;
                    }
                }
            }
        }

        /// <summary>
        /// Sends one VICTOR or PARTICIPANT accolade event per car. With exactly two clients, if a
        /// disconnected client owns the first blue or the first Red car, the other side wins
        /// regardless of goals, and only those two events are sent. Otherwise more blue goals make
        /// the blue cars victors, and a tie or an orange lead makes the Red cars victors.
        /// </summary>
        private void CalculateVictoryPoint()
        {
            DedicatedServer server = Services.Get<DedicatedServer>();
            MainGameDataManager gameDataMgr = Services.Get<MainGameDataManager>();
            BulletVehicle[] blueCarsArray = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Blue);
            BulletVehicle[] orangeCarsArray = Services.Get<GameVehicleManager>().GetCarsByTeam(TeamType.Red);

            int orangeScore = gameDataMgr.GetTeamScore(TeamType.Red);
            int blueScore = gameDataMgr.GetTeamScore(TeamType.Blue);

            // Disconnected clients are appended to the list GetAllPlayers returned, so the count
            // below covers both kinds of client.
            IList<ClientInfo> connectclients = server.GetAllPlayers();
            IList<ClientInfo> disconnectedClients = server.GetDisconnectedPlayers();
            for (int i = 0; i < disconnectedClients.Count; i++)
            {
                connectclients.Add(disconnectedClients[i]);
            }

            // Only the first car of each team is checked against the disconnected ids.
            if (connectclients.Count == 2)
            {
                for (int i = 0; i < disconnectedClients.Count; i++)
                {
                    if (blueCarsArray[0].playerId == disconnectedClients[i].playerId)
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(blueCarsArray[0], AchievementSettings.AchievementType.PARTICIPANT));
                        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(orangeCarsArray[0], AchievementSettings.AchievementType.VICTOR));
                        return;
                    }
                    else if (orangeCarsArray[0].playerId == disconnectedClients[i].playerId)
                    {
                        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(blueCarsArray[0], AchievementSettings.AchievementType.VICTOR));
                        Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(orangeCarsArray[0], AchievementSettings.AchievementType.PARTICIPANT));
                        return;
                    }
                }
            }

            if (blueScore > orangeScore)
            {
                for (int i = 0; i < blueCarsArray.Length; i++)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(blueCarsArray[i], AchievementSettings.AchievementType.VICTOR));
                }

                for (int i = 0; i < orangeCarsArray.Length; i++)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(orangeCarsArray[i], AchievementSettings.AchievementType.PARTICIPANT));
                }
            }
            else
            {
                for (int i = 0; i < blueCarsArray.Length; i++)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(blueCarsArray[i], AchievementSettings.AchievementType.PARTICIPANT));
                }

                for (int i = 0; i < orangeCarsArray.Length; i++)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(orangeCarsArray[i], AchievementSettings.AchievementType.VICTOR));
                }
            }
         }
        
        /// <summary>
        /// Credits playerId with a destruction and takes the car of crashPlayerId out of play until
        /// it respawns. The scan skips null slots and stops once both cars are found. If the two
        /// ids are equal, only the destruction branch runs for that car. The crash is then
        /// broadcast, and a respawn is scheduled with crashPlayerId as the timer data.
        /// </summary>
        private void ProcessCarCrash(byte playerId, byte crashPlayerId)
        {
            int goalVehiclesCount = Services.Get<GameVehicleManager>().GetNumGameVehicles();
            BulletVehicle vehicleObj = null;

            int numProcessed = 0;
            for (int i = 0; i < goalVehiclesCount; i++)
            {
                vehicleObj = Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(i);
                if (null == vehicleObj)
                {
                    continue;
                }
                if (vehicleObj.playerId == playerId)
                {
                    // The attacker gets a DESTRUCTION accolade event and one more destroyOthers.
                    Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_NotifyAccoladeStatsChanged, new AchievementStatsData(vehicleObj, AchievementSettings.AchievementType.DESTRUCTION));
                    vehicleObj.m_StatsData.destroyOthers++;
                    numProcessed++;
                }
                else if (vehicleObj.playerId == crashPlayerId)
                {
                    // AI cars are frozen while disabled; SendCarRespawn unfreezes them.
                    if (ControllerType.Ai == vehicleObj.CtrlType)
                    {
                        (vehicleObj.CtrlObj as VehicleCtrlAI).SetAiFreeze(true);
                    }
                    // A first crash takes beDestroyed from 0 to 1 and then to 2; later crashes add
                    // 1 each, e.g. 2 to 3.
                    if (vehicleObj.m_StatsData.beDestroyed == 0)
                    {
                        vehicleObj.m_StatsData.beDestroyed = 1;
                    }
                    vehicleObj.m_StatsData.beDestroyed++;
                    // Respawn with CRASH runs first, then the component and the rigid body are
                    // switched off until the scheduled respawn.
                    vehicleObj.Respawn(ERespawnType.CRASH);
                    vehicleObj.enabled = false;
                    vehicleObj.GetRigidBody().enabled = false;
                    numProcessed++;
                }

                if (2 == numProcessed)
                    break;
            }

            // Clients receive both ids after the server has already updated its own vehicles.
            CarCrash.Data carCrashData = new CarCrash.Data();
            carCrashData.playerId = playerId;
            carCrashData.crashPlayerId = crashPlayerId;
            Services.Get<DedicatedServer>().NetLayerObj.SendCarCrash(carCrashData);

            // The delay falls back to 3 seconds when the crashed car cannot be looked up;
            // otherwise the car's own RespawnTime is used.
            float respawntime = 3.0f;
            BulletVehicle vehicle = Services.Get<GameVehicleManager>().GetBulletVehicle(crashPlayerId);
            if (null != vehicle)
            {
                respawntime = vehicle.VehicleData.PhysicAttr.RespawnTime;
            }

            // TimerManager calls CarRespawn after the delay, with crashPlayerId stored in the
            // timer's Data.
            Services.Get<TimerManager>().Schedule(respawntime,CarRespawn,crashPlayerId);
        }

        private void CarRespawn(Timer timer)
        {
            if (this == null)
            {
                return;
            }
            // Reads back the crashPlayerId that ProcessCarCrash passed to Schedule.
            byte respawnPlayer = (byte)timer.Data;
            SendCarRespawn(respawnPlayer);
        }

        /// <summary>
        /// Re-enables and respawns the first vehicle whose playerId matches, undoing the freeze and
        /// disable from ProcessCarCrash. It then sends the CarRespawn message whether or not a
        /// vehicle matched.
        /// </summary>
        public void SendCarRespawn(byte respawnPlayerId)
        {
            int goalVehiclesCount = Services.Get<GameVehicleManager>().GetNumGameVehicles();
            BulletVehicle vehicleObj = null;
            for (int i = 0; i < goalVehiclesCount; i++)
            {
                vehicleObj = Services.Get<GameVehicleManager>().GetBulletVehicleByIdx(i);
                if (vehicleObj.playerId == respawnPlayerId)
                {
                    if (ControllerType.Ai == vehicleObj.CtrlType)
                    {
                        (vehicleObj.CtrlObj as VehicleCtrlAI).SetAiFreeze(false);
                    }
                    vehicleObj.enabled = true;
                    vehicleObj.GetRigidBody().enabled = true;
                    vehicleObj.Respawn(ERespawnType.RESPAWN);
                    break;
                }
            }

            ELNONEX.Networking.Messages.CarRespawn.Data carRespawnData = new ELNONEX.Networking.Messages.CarRespawn.Data();
            carRespawnData.respawnPlayerId = respawnPlayerId;
            Services.Get<DedicatedServer>().NetLayerObj.SendCarRespawn(carRespawnData);
        }
        
        private ELNONEX.Event.EventResult OnVehicleCrash(object eventData)
        {
            // The payload must be a ServerVehicleCrashData; any other type makes the cast throw.
            GameEventTypes.ServerVehicleCrashData crashData = (GameEventTypes.ServerVehicleCrashData)eventData;
            ProcessCarCrash(crashData.playerId, crashData.crashPlayerId);
            return null;
        }

        /// <summary>
        /// Rebuilds the scoreboard when a client asks for it. Scores are recomputed from the
        /// current goals, and the accolade effect event is raised. For each team, the live cars'
        /// stats are packed first, followed by disconnected players' data. Each entry's userID
        /// comes from the first client, connected or disconnected, with the same playerId; an entry
        /// with no match keeps its existing userID.
        /// </summary>
        private ELNONEX.Event.EventResult OnScoreboardInfo(object eventData)
        {
            DedicatedServer server = Services.Get<DedicatedServer>();
            CalculateMatchScores(
                Services.Get<MainGameDataManager>().GetTeamScore(ri.MainGame.TeamType.Red),
                Services.Get<MainGameDataManager>().GetTeamScore(ri.MainGame.TeamType.Blue)
            );

            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_SendAllAccoladeStateEffect,null);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_SendAllAccoladeStateEffect,null);
            BulletVehicle[] blueCars = Services.Get<GameVehicleManager>().GetCarsByTeam(ri.MainGame.TeamType.Blue);
            BulletVehicle[] orangeCars = Services.Get<GameVehicleManager>().GetCarsByTeam(ri.MainGame.TeamType.Red);

            IList<ClientInfo> connectclients = server.GetAllPlayers();
            IList<ClientInfo> disconnectedClients = server.GetDisconnectedPlayers();
            for (int i=0; i<disconnectedClients.Count; i++)
            {
                connectclients.Add(disconnectedClients[i]);
            }
            GamePlayerStats.Data dataPackage = new GamePlayerStats.Data();
            List<GamePlayerStats.PlayerData> blueTeamData = new List<GamePlayerStats.PlayerData>();
            List<GamePlayerStats.PlayerData> orangeTeamData = new List<GamePlayerStats.PlayerData>();
            for (int i = 0; i < blueCars.Length; i++)
            {
                blueTeamData.Add(blueCars[i].m_StatsData);

            }
            for (int i = 0; i < orangeCars.Length; i++)
            {
                orangeTeamData.Add(orangeCars[i].m_StatsData);
            }
            // Disconnected players' stats come after the live cars, so that is the order of the
            // sent arrays.
            blueTeamData.AddRange(Services.Get<GameVehicleManager>().GetPlayerDataDisconnect(TeamType.Blue));
            orangeTeamData.AddRange(Services.Get<GameVehicleManager>().GetPlayerDataDisconnect(TeamType.Red));
            
            dataPackage.blueStats = blueTeamData.ToArray();
            dataPackage.redStats = orangeTeamData.ToArray();
            for (int i=0;i< dataPackage.blueStats.Length; i++)
            {
                for (int j = 0; j < connectclients.Count; j++)
                {
                    if (connectclients[j].playerId == dataPackage.blueStats[i].playerId)
                    {
                        dataPackage.blueStats[i].userID = connectclients[j].apiUserId;
                        break;
                    }
                }
            }
            for (int i = 0; i < dataPackage.redStats.Length; i++)
            {
                for (int j = 0; j < connectclients.Count; j++)
                {
                    if (connectclients[j].playerId == dataPackage.redStats[i].playerId)
                    {
                        dataPackage.redStats[i].userID = connectclients[j].apiUserId;
                        break;
                    }
                }
            }
            server.NetLayerObj.SendScoreboardInfo(dataPackage);
            return null;
        }

        /// <summary>
        /// Returns the selectedCarDamage of the first client with this playerId, or 0 when none
        /// matches.
        /// </summary>
        private int GetCarDamage(IList<ClientInfo> clientInfos,byte playerId)
        {
            for (int i = 0; i < clientInfos.Count; i++)
            {
                if (clientInfos[i].playerId == playerId)
                {
                    return clientInfos[i].selectedCarDamage;
                }
            }

            return 0;
        }

        /// <summary>
        /// End-of-match sequence: scores first, then victory accolades, the accolade effect event,
        /// an MVP check when an AccoladeManager is registered, and the effect event again. After
        /// that, stats are packed and sent as game-over info, so the package carries the score
        /// fields that CalculateMatchScores just wrote.
        /// </summary>
        private ELNONEX.Event.EventResult OnPreGameOver(object eventData)
        {
            DedicatedServer server = Services.Get<DedicatedServer>();
            MainGameDataManager gameDataMgr = Services.Get<MainGameDataManager>();
            EventManager eventMgr = Services.Get<EventManager>();
            CalculateMatchScores(
                gameDataMgr.GetTeamScore(ri.MainGame.TeamType.Red),
                 gameDataMgr.GetTeamScore(ri.MainGame.TeamType.Blue)
             );

            CalculateVictoryPoint();
            eventMgr.SendEvent(EGameEvents.MainGame_SendAllAccoladeStateEffect, null);
            if (Services.Has<AccoladeManager>())
            {
                Services.Get<AccoladeManager>().OnCheckMvp();
            }

            eventMgr.SendEvent(EGameEvents.MainGame_SendAllAccoladeStateEffect, null);
            BulletVehicle[] blueCars = Services.Get<GameVehicleManager>().GetCarsByTeam(ri.MainGame.TeamType.Blue);
            BulletVehicle[] orangeCars = Services.Get<GameVehicleManager>().GetCarsByTeam(ri.MainGame.TeamType.Red);

            IList<ClientInfo> connectclients = server.GetAllPlayers();
            IList<ClientInfo> disconnectedClients = server.GetDisconnectedPlayers();
            for (int i = 0; i < disconnectedClients.Count; i++)
            {
                connectclients.Add(disconnectedClients[i]);
            }
            GamePlayerStats.Data dataPackage = new GamePlayerStats.Data();
            List<GamePlayerStats.PlayerData> blueTeamData = new List<GamePlayerStats.PlayerData>();
            List<GamePlayerStats.PlayerData> orangeTeamData = new List<GamePlayerStats.PlayerData>();
            for (int i = 0; i < blueCars.Length; i++)
            {
                //send car damage to client
                int cardamage = GetCarDamage(connectclients, blueCars[i].playerId);
                // Each car's selectedCarDamage is added to beDestroyed for the sent package only.
                // It is subtracted again after sending, e.g. 3 + 2 is sent as 5 and stored back as
                // 3.
                blueCars[i].m_StatsData.beDestroyed += (ushort)cardamage;
                blueTeamData.Add(blueCars[i].m_StatsData);
                
            }
            for (int i = 0; i < orangeCars.Length; i++)
            {
                int cardamage = GetCarDamage(connectclients, orangeCars[i].playerId);
                orangeCars[i].m_StatsData.beDestroyed += (ushort)cardamage;
                orangeTeamData.Add(orangeCars[i].m_StatsData);
            }
            blueTeamData.AddRange(Services.Get<GameVehicleManager>().GetPlayerDataDisconnect(TeamType.Blue));
            orangeTeamData.AddRange(Services.Get<GameVehicleManager>().GetPlayerDataDisconnect(TeamType.Red));

            dataPackage.blueStats = blueTeamData.ToArray();
            dataPackage.redStats = orangeTeamData.ToArray();
            for (int i = 0; i < dataPackage.blueStats.Length; i++)
            {
                for (int j = 0; j < connectclients.Count; j++)
                {
                    if (connectclients[j].playerId == dataPackage.blueStats[i].playerId)
                    {
                        dataPackage.blueStats[i].userID = connectclients[j].apiUserId;
                        break;
                    }
                }
            }
            for (int i = 0; i < dataPackage.redStats.Length; i++)
            {
                for (int j = 0; j < connectclients.Count; j++)
                {
                    if (connectclients[j].playerId == dataPackage.redStats[i].playerId)
                    {
                        dataPackage.redStats[i].userID = connectclients[j].apiUserId;
                        break;
                    }
                }
            }
            // After this send, the added damage is removed, so each vehicle's count is the same as
            // before this handler ran.
            server.NetLayerObj.SendGameOverInfo(dataPackage);
            for (int i = 0; i < blueCars.Length; i++)
            {
                int cardamage = GetCarDamage(connectclients, blueCars[i].playerId);
                blueCars[i].m_StatsData.beDestroyed -= (ushort)cardamage;
            }
            for (int i = 0; i < orangeCars.Length; i++)
            {
                int cardamage = GetCarDamage(connectclients, orangeCars[i].playerId);
                orangeCars[i].m_StatsData.beDestroyed -= (ushort)cardamage;
            }
            return null;
        }
        
        private ELNONEX.Event.EventResult HandleGameStepChanged(object eventData)
        {
            DedicatedServer server = Services.Get<DedicatedServer>();

            // With no connected players, the step change is not sent.
            if (server.NetLayerObj.ConnectedPlayersCount() == 0)
            {
                return null;
            }

            GameStep newStep = (GameStep)eventData;

            server.NetLayerObj.SendGameStepChanged(newStep);

            RiDebug.Log("[Server] GameStepChanged. newStep=" + newStep);

            return null;
        }

        private ELNONEX.Event.EventResult OnRemainTimeChanged(object data)
        {
            // Repeated values are dropped, so only changes reach clients.
            if (this.previousGameTime == (int)data)
                return null;

            this.previousGameTime = (int)data;

            var dedicatedServer = Services.Get<DedicatedServer>();
            if (dedicatedServer != null)
            {
                // This is sent only when a DedicatedServer is registered, but the stored value
                // above is updated either way.
                dedicatedServer.SendTimeRemainingChanged((int)data);
            }

            return null;
        }
    }
}
