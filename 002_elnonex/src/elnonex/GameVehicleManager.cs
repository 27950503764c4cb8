/*
 * Tracks up to seven vehicles in a fixed slot array and maps ids 0 to 19 to those slots through
 * VEHICLE_ID_TO_IDX, with m_slotOwnerIds recording which id last took each slot. AddVehicle and
 * PreloadVehicle fill the first free slot, and RemoveVehicle and Destroy release slots. Removal by
 * id also saves that player's stats per team. Lookups by id, slot, team or Guid all read the same
 * array. Two game events drive the rest: the resource preload event builds a queue of car ids that
 * StartPreloadCars loads one at a time, and the camera event passes the camera's overview target
 * to existing vehicles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using ELNONEX.Utils;
using ELNONEX.Res;
using ELNONEX.RB.Data;
using ELNONEX.Event;
using ri.MainGame;
using ELNONEX.Networking.Messages;

namespace ELNONEX
{
    public class GameVehicleManager : IDestroyable
    {
        /// <summary>
        /// Indexed by player id; entries not written since creation or Clear hold 0, so such ids
        /// resolve to slot 0.
        /// </summary>
        private int[] VEHICLE_ID_TO_IDX = new int[20];
        private GameVehicle[] m_gameVehicles = new GameVehicle[7];
        /// <summary>
        /// Maps a slot index to the id that filled it; RemoveVehicle compares against it before
        /// destroying.
        /// </summary>
        private int[] m_slotOwnerIds = new int[7];

        /// <summary>
        /// Stats of vehicles removed by RemoveVehicle, split by team; they are kept until Destroy
        /// or Clear.
        /// </summary>
        private List<GamePlayerStats.PlayerData> m_gamePlayerDataBlueDisconnect = new List<GamePlayerStats.PlayerData>();
        private List<GamePlayerStats.PlayerData> m_gamePlayerDataOrangeDisconnect = new List<GamePlayerStats.PlayerData>();

        private List<int> m_preloadCarIds = new List<int>();
        private bool m_canPreload;
        private GameEventListener m_eventListener;

        public GameVehicleManager()
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.runResPreloadFinish, OnCarResFinish);
            m_eventListener.ListenForEvent(EGameEvents.camera_create_finish, OnCarCameraCreateFinish);
        }

        EventResult OnCarResFinish(object data)
        {
            // Unsubscribes first, so the queue is built only once.
            m_eventListener.StopListeningForEvent(EGameEvents.runResPreloadFinish);

            int myCarId = 0;
            if (Services.Get<PlayerManager>().GetLocalPlayer() != null)
            {
                myCarId = Services.Get<PlayerManager>().GetLocalPlayer().GetSelectedCarId();
            }

            //将玩家当前使用的车，加入到预加载列表的第一个
            if (myCarId != 0)
            {
                m_preloadCarIds.Add(myCarId);
            }
            // The local car, if any, is dropped from the full id list, so it appears once, at the
            // head of the queue.
            List<int> carIds = Services.Get<CarResSettings>().GetAllCarIds();
            if (carIds.Contains(myCarId))
            {
                carIds.Remove(myCarId);
            }

            m_preloadCarIds.AddRange(carIds);
            return null;
        }

        EventResult OnCarCameraCreateFinish(object data)
        {
            // A payload that isn't a CarCamera makes this cast throw; a null payload returns
            // without change.
            CarCamera camera = (CarCamera)data;
            if (camera == null)
            {
                return null;
            }

            // Only vehicles already in slots are updated; ones added later don't receive the
            // camera here.
            for (int i = 0; i < m_gameVehicles.Length; ++i)
            {
                if (m_gameVehicles[i] == null)
                {
                    continue;
                }
                m_gameVehicles[i].bulletVehicle.SetCarNameLookAtTarget(camera.CameraOverviewCar);
            }
            return null;
        }

        public void CreateVehicle(int carId, Action<GameObject, object> callback, object callbackData = null)
        {
            // Taking the id out of the queue keeps the preload chain from loading it again; the
            // factory then loads and builds the car and hands it to callback with callbackData.
            if (m_preloadCarIds.Contains(carId))
            {
                m_preloadCarIds.Remove(carId);
            }

            new VehicleFactory(carId, callback, callbackData);
        }

        public void Clear()
        {
            // Destroy empties every slot without recording disconnect stats; then the id map is
            // reset to 0.
            Destroy();

            for (int i = 0; i < VEHICLE_ID_TO_IDX.Length; ++i)
            {
                VEHICLE_ID_TO_IDX[i] = 0;
            }
        }

        #region IDestroyable
        //--------------------------- public IDestroyable 
        public void Destroy()
        {
            for (int i = 0, count = m_gameVehicles.Length; i < count; ++i)
            {
                // disconnect is false here, so no stats are added to the disconnect lists before
                // they are cleared.
                DestroyVehicle(i, false);
            }

            m_gamePlayerDataBlueDisconnect.Clear();
            m_gamePlayerDataOrangeDisconnect.Clear();
        }
        #endregion

        public int playersOnTeam(TeamType team)
        {
            int count = 0;
            for (int veh_index = 0; veh_index < m_gameVehicles.Length; ++veh_index)
            {
                GameVehicle gameVehicle = m_gameVehicles[veh_index];
                if (gameVehicle == null)
                {
                    continue;
                }
                if (gameVehicle.bulletVehicle.TeamType == team)
                {
                    count += 1;
                }
            }
            return count;
        }

        //移除列表中的车辆
        private void DestroyVehicle(int idx, bool disconnect = false)
        {
            if (m_gameVehicles[idx] == null)
            {
                return;
            }

            // Only removals by connection id keep stats: a Blue vehicle's m_StatsData goes to the
            // blue list, a Red one's to the orange list, and any other team to neither.
            if (disconnect)
            {
                if (m_gameVehicles[idx].bulletVehicle.GetTeamType() == TeamType.Blue)
                {
                    m_gamePlayerDataBlueDisconnect.Add(m_gameVehicles[idx].bulletVehicle.m_StatsData);
                }
                else if (m_gameVehicles[idx].bulletVehicle.GetTeamType() == TeamType.Red)
                {
                    m_gamePlayerDataOrangeDisconnect.Add(m_gameVehicles[idx].bulletVehicle.m_StatsData);
                }
            }
           
            // The replay delete event is sent before DestroyObj, while the vehicle can still give
            // its unique id and rigid body.
            RegisterVehicleToReplay(m_gameVehicles[idx].bulletVehicle, false);
            m_gameVehicles[idx].bulletVehicle.DestroyObj();
            m_gameVehicles[idx].bulletVehicle = null;
            m_gameVehicles[idx] = null;
        }

        #region private
        
        int GetNextAvailableVehicleIdx()
        {
            // Scans slots 0 to 6 and returns the first empty one, or -1 when all seven are taken;
            // here i holds the length and count is the index.
            for (int i = m_gameVehicles.Length, count = 0; count < i; ++count)
            {
                if (m_gameVehicles[count] == null)
                {
                    return count;
                }
            }
            return -1;
        }
        #endregion

        private bool IsVehicleIndexAvailable(int index)
        {
            // Only -1, the result for a full array, counts as unavailable.
            return index >= 0;
        }

        /// <summary>
        /// Registers an already built vehicle under playerId without returning it; playerId must be
        /// below 20, and when all slots are full nothing is stored.
        /// </summary>
        public void PreloadVehicle(byte playerId, BulletVehicle bulletVehicle)
        {
            int vehicleIdx = GetNextAvailableVehicleIdx();
            if (IsVehicleIndexAvailable(vehicleIdx))
            {
                VEHICLE_ID_TO_IDX[playerId] = vehicleIdx;
                m_slotOwnerIds[vehicleIdx] = playerId;

                var veh = new GameVehicle();
                veh.bulletVehicle = bulletVehicle;
                m_gameVehicles[vehicleIdx] = veh;
            }
        }

        public GameVehicle AddVehicle(BulletVehicle bulletVehicle)
        {
            int vehicleIdx = GetNextAvailableVehicleIdx();
            if (IsVehicleIndexAvailable(vehicleIdx))
            {
                // Keyed by VehicleData.playerId; adding the same id again takes a second slot and
                // points the id at the newer one, leaving the older slot occupied.
                VEHICLE_ID_TO_IDX[bulletVehicle.VehicleData.playerId] = vehicleIdx;
                m_slotOwnerIds[vehicleIdx] = bulletVehicle.VehicleData.playerId;

                var veh = new GameVehicle();
                veh.bulletVehicle = bulletVehicle;
                m_gameVehicles[vehicleIdx] = veh;
                return veh;
            }

            // All seven slots are in use, so nothing is registered.
            return null;
        }

        /// <summary>
        /// No range check is done, so connectId must lie in 0..19. An id whose car was already
        /// removed can still map to another player's slot, which is then left alone.
        /// </summary>
        public void RemoveVehicle(int connectId)
        {
            int gameVehIdx = VEHICLE_ID_TO_IDX[connectId];
            if (m_slotOwnerIds[gameVehIdx] != connectId)
            {
                return;
            }
            // Passes disconnect true, so the removed player's stats are kept in the team lists.
            DestroyVehicle(gameVehIdx, true);
        }

        public GameVehicle GetGameVehicle(int id)
        {
            // Ids outside 0..19 give null; an empty slot also gives null through
            // GetGameVehicleByIdx.
            if (id >= 0 && id < VEHICLE_ID_TO_IDX.Length)
            {
                return GetGameVehicleByIdx(VEHICLE_ID_TO_IDX[id]);
            }
            return null;
        }

        public GameVehicle GetGameVehicleByIdx(int idx)
        {
            if (idx >= 0 && idx < m_gameVehicles.Length)
            {
                return m_gameVehicles[idx];
            }
            return null;
        }

        public BulletVehicle GetBulletVehicle(int id)
        {
            GameVehicle gameVeh = GetGameVehicle(id);
            return gameVeh != null ? gameVeh.bulletVehicle : null;
        }

        public BulletVehicle GetBulletVehicleByIdx(int idx)
        {
            GameVehicle veh = GetGameVehicleByIdx(idx);
            return veh != null ? veh.bulletVehicle : null;
        }

        public BulletVehicle[] GetAllBulletVehicles()
        {
            // The result is always seven long and indexed like the slots, with null for empty
            // ones.
            BulletVehicle[] carArray = new BulletVehicle[m_gameVehicles.Length];
            for (int index = 0; index < carArray.Length; ++index)
            {
                if (m_gameVehicles[index] == null)
                {
                    continue;
                }
                carArray[index] = m_gameVehicles[index].bulletVehicle;
            }
            return carArray;
        }

        public VehicleCtrl GetVehicleCtrl(int id)
        {
            GameVehicle gameVeh = GetGameVehicle(id);
            return gameVeh != null ? gameVeh.vehicleCtrl : null;
        }

        public VehicleCtrl GetVehicleCtrlByIdx(int idx)
        {
            GameVehicle gameVeh = GetGameVehicleByIdx(idx);
            return gameVeh != null ? gameVeh.vehicleCtrl : null;
        }

        public int GetNumGameVehicles()
        {
            // Returns the slot capacity, 7, not the number of occupied slots.
            return m_gameVehicles.Length;
        }

        public BulletVehicle[] GetCarsByTeam(TeamType teamType)
        {
            // Cars come back in slot order; slots with no vehicle or no bulletVehicle are skipped.
            List<BulletVehicle> carArray = new List<BulletVehicle>();
            for (int index = 0; index < m_gameVehicles.Length; ++index)
            {
                if (m_gameVehicles[index] == null)
                {
                    continue;
                }
                if(null != m_gameVehicles[index].bulletVehicle)
                {
                    if(teamType == m_gameVehicles[index].bulletVehicle.TeamType)
                    {
                        carArray.Add(m_gameVehicles[index].bulletVehicle);
                    }
                }
            }
            return carArray.ToArray();
        }

        public List<GamePlayerStats.PlayerData> GetPlayerDataDisconnect(TeamType type)
        {
            // Returns the live lists, not copies, so later removals show up in them and Destroy
            // empties them; teams other than Blue and Red get null.
            switch (type)
            {
                case TeamType.Blue:
                    return m_gamePlayerDataBlueDisconnect;
                case TeamType.Red:
                    return m_gamePlayerDataOrangeDisconnect;
                default:
                    return null;
            }
        }

        public void HideTeamCars(TeamType p_team)
        {
            for (int index = 0; index < m_gameVehicles.Length; ++index)
            {
                if (m_gameVehicles[index] == null)
                {
                    continue;
                }

                if (m_gameVehicles[index].bulletVehicle == null)
                {
                    continue;
                }
                BulletVehicle bulletVehicle = m_gameVehicles[index].bulletVehicle;
                if ((null != bulletVehicle) && (p_team == bulletVehicle.TeamType))
                {
                    // Only the GameObject is deactivated; nothing in this class turns it back on.
                    m_gameVehicles[index].bulletVehicle.gameObject.SetActive(false);
                }
            }
        }

        public void MoveWinnerTeamCarsToCenter(TeamType p_winnerTeamType)
        {
            List<BulletVehicle> winnerTeamCarsList = new List<BulletVehicle>();
            winnerTeamCarsList.Clear();

            for (int index = 0; index < m_gameVehicles.Length; ++index)
            {
                if (m_gameVehicles[index] == null)
                {
                    continue;
                }

                if (m_gameVehicles[index].bulletVehicle == null)
                {
                    continue;
                }
                BulletVehicle bulletVehicle = m_gameVehicles[index].bulletVehicle;

                if ((null != bulletVehicle) && (p_winnerTeamType == bulletVehicle.TeamType))
                {
                    winnerTeamCarsList.Add(bulletVehicle);
                }
            }
            // Worked positions with width 2: three cars give a start of -2 and x = -2, 0, 2; two
            // cars give -1 and x = -1, 1; one car has totalCount raised to 2 and sits at x = -1.
            int totalCount = winnerTeamCarsList.Count;
            if (totalCount <= 1)
            {
                totalCount = 2;
            }

            float width = 2.0f;
            float firstPositionX = 0;
            if (winnerTeamCarsList.Count % 2 == 0)
            {
                firstPositionX = -(width/2) * (totalCount - 1);
            }
            else
            {
                firstPositionX = -width * (totalCount - 1)/2;
            }

            for (int carIndex = 0; carIndex < winnerTeamCarsList.Count; ++carIndex)
            {
                // Every winner is set at height 0.6 and z 0, turned to 240 degrees about Y, and
                // has its BulletVehicle component disabled.
                winnerTeamCarsList[carIndex].SetPosition(new Vector3(firstPositionX + width * carIndex, 0.6f, 0));
                winnerTeamCarsList[carIndex].SetRotation(Quaternion.Euler(0.0f, 240f, 0.0f));
                winnerTeamCarsList[carIndex].enabled = false;
            }
        }

        public void RegisterVehicleToReplay(BulletVehicle vehicle, bool isRegister)
        {
            if (vehicle != null)
            {
                // A null vehicle sends nothing. Registering sends two events, one with the unique
                // id and rigid body and one with the GameObject and achievement type NONE;
                // unregistering sends only the delete event for the id and rigid body.
                if (isRegister)
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.replay_register_item_bullet, new UniqueIdTransforms(vehicle.GetUniqueID(), vehicle.GetRigidBody()));
                    Services.Get<EventManager>().SendEvent(EGameEvents.replay_register_item_particle, new Hashtable
                        {
                            {"collisionObj", vehicle.gameObject},
                            {"achievementType", AchievementSettings.AchievementType.NONE}
                        });
                }
                else
                {
                    Services.Get<EventManager>().SendEvent(EGameEvents.replay_delete_item_bullet, new UniqueIdTransforms(vehicle.GetUniqueID(), vehicle.GetRigidBody()));
                }
            }
        }

        /// <summary>
        /// Each call takes the head of the queue and preloads it on a fresh factory;
        /// OnPreloadFinish calls back in, so the chain runs until the queue is empty or
        /// StopPreloadCars clears m_canPreload.
        /// </summary>
        public void StartPreloadCars()
        {
            if (m_preloadCarIds.Count <= 0)
            {
                return;
            }

            // Set on every call, so starting again after a stop resumes the chain.
            m_canPreload = true;
            int carId = m_preloadCarIds[0];
            m_preloadCarIds.RemoveAt(0);
            VehicleFactory creator = new VehicleFactory();
            creator.PreloadRes(carId, OnPreloadFinish);
        }

        void OnPreloadFinish(int carId)
        {
            // After a stop, the load already in flight still finishes, but the next one is not
            // started.
            if (!m_canPreload)
            {
                return;
            }
            StartPreloadCars();
        }

        public void StopPreloadCars()
        {
            m_canPreload = false;
        }

        /// <summary>
        /// Linear scan that returns the first slot whose vehicle has this unique id, or null.
        /// </summary>
        public BulletVehicle GetBulletVehicleByGuid(System.Guid guid)
        {
            for (int i = 0; i < m_gameVehicles.Length; ++i )
            {
                if (m_gameVehicles[i] == null || null == m_gameVehicles[i].bulletVehicle)
                {
                    continue;
                }

                if (m_gameVehicles[i].bulletVehicle.GetUniqueID() == guid)
                {
                    return m_gameVehicles[i].bulletVehicle;
                }
            }
            return null;
        }
    }
}
