using ELNONEX.Event;
using ELNONEX.Networking.Server;
using ELNONEX.Tasks;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX
{
    /// <summary>
    /// A boost pickup on the arena floor (the BoostNode prefab). Where the match is simulated (the
    /// offline modes and the dedicated server) a car that drives over a full node takes its boost
    /// and the node is empty until it refills; the server sends both changes to its clients, which
    /// only show the values they get.
    /// </summary>
    public class BoostNode : MonoBehaviour
    {
        /// <summary>
        /// Horizontal distance from the node's centre at which a car takes it.
        /// </summary>
        public const float PICKUP_RADIUS = 1.2f;
        public const float FULL_REFILL_TIME = 10f;
        public const float NORMAL_REFILL_TIME = 4f;
        /// <summary>
        /// carID of an update that no car caused (a refill).
        /// </summary>
        const int NO_CAR = 255;

        public int id;

        int m_boostValue;
        int m_refillValue;
        float m_refillTime = -1f;

        public int BoostValue
        {
            get { return m_boostValue; }
        }

        /// <summary>
        /// 0 empties the node. Any other value fills it and is what it refills to after being
        /// taken.
        /// </summary>
        public void SetBoostValue(int value)
        {
            m_boostValue = value;
            if (value > 0)
            {
                m_refillValue = value;
                m_refillTime = -1f;
            }
        }

        public bool IsAvailable()
        {
            return m_boostValue > 0 && gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Ticked by the boost node task where the node values are local: counts down the refill
        /// of a taken node.
        /// </summary>
        public void OnUpdate()
        {
            if (m_refillTime < 0 || Time.time < m_refillTime)
            {
                return;
            }

            m_refillTime = -1f;
            SetBoostValue(m_refillValue);
            SendUpdate(NO_CAR, m_refillValue);
        }

        private void Update()
        {
            if (!IsAvailable() || !IsSimulated())
            {
                return;
            }

            var vehicles = Services.Get<GameVehicleManager>().GetAllBulletVehicles();
            Vector3 pos = transform.position;
            pos.y = 0;
            for (int i = 0; i < vehicles.Length; ++i)
            {
                if (vehicles[i] == null || !vehicles[i].gameObject.activeInHierarchy)
                {
                    continue;
                }

                Vector3 carPos = vehicles[i].GetPosition();
                carPos.y = 0;
                if (Vector3.Distance(pos, carPos) <= PICKUP_RADIUS)
                {
                    Take(vehicles[i]);
                    return;
                }
            }
        }

        private void Take(BulletVehicle vehicle)
        {
            int value = m_boostValue;
            m_boostValue = 0;
            m_refillTime = Time.time + (value >= BoostNodeBaseTask.NODE_FULL_VALUE ? FULL_REFILL_TIME : NORMAL_REFILL_TIME);

            var data = new EatBoostNodeData(vehicle.GetUniqueID(), value);
            Services.Get<EventManager>().SendEvent(EGameEvents.MainGame_EatBoostNode, data);
            Services.Get<EventManager>().SendEvent(EGameEvents.BoostNode_Change, data);
            SendUpdate(vehicle.playerId, value);
        }

        private void SendUpdate(int carId, int originValue)
        {
            if (Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Server && Services.Get<DedicatedServer>() != null)
            {
                Services.Get<DedicatedServer>().SendUpdateBoostNode(id, m_boostValue, carId, originValue);
            }
        }

        /// <summary>
        /// A client of the game server does not take nodes itself; the server's updates set them.
        /// </summary>
        private bool IsSimulated()
        {
            var networkData = Services.Get<NetworkDataManager>();
            return networkData.IsSinglePlayer() || networkData.roleType == NetworkDataManager.RoleType.Server;
        }
    }
}
