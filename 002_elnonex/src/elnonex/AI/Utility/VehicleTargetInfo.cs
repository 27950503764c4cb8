/*
 * Adapts a GameVehicle to ITargetInfo: position, facing and team are read from its bulletVehicle,
 * and boost from its vehicleCtrl, so every call reflects the vehicle's current state.
 */
using ri.MainGame;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
    public class VehicleTargetInfo : ITargetInfo
    {
        private GameVehicle m_vehicle;

        public VehicleTargetInfo(GameVehicle vehicle)
        {
            m_vehicle = vehicle;
        }

        /// <summary>
        /// Gives callers the wrapped vehicle when they need more than the ITargetInfo view.
        /// </summary>
        public GameVehicle GetVehicleData()
        {
            return m_vehicle;
        }

        public Vector3 GetFacing()
        {
            return m_vehicle.bulletVehicle.transform.forward;
        }

        public float GetBoost()
        {
            return m_vehicle.vehicleCtrl.BoostValue;
        }

        public Vector3 GetPosition()
        {
            return m_vehicle.bulletVehicle.transform.position;
        }

        public TeamType GetTeam()
        {
            return m_vehicle.bulletVehicle.TeamType;
        }
    }
}
