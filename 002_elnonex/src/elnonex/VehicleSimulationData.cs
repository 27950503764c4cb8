/*
 * Holds per-vehicle state shared by the controllers and VehicleWheelSimulate: player ids, input
 * flags, physical attributes, contact state and the Bullet rigid body. Pose is read from the
 * Bullet world transform and written through the BRigidBody. Body axes are the local forward, up
 * and right vectors rotated by that pose. UpdatePhysics delegates to the wheel simulation, and
 * UpdateFromStateData overwrites pose, velocities and contact state from a network frame.
 */
using UnityEngine;
using BulletUnity;
using BulletSharp;

namespace ELNONEX
{
    [System.Serializable]
    public class VehicleSimulationData
    {
        public byte playerId;
        public long userId;

        public VehicleInputParams vehicleParams;

        public VehiclePhysicAttr PhysicAttr = new VehiclePhysicAttr();
        public VehiclePhysicState physicState = new VehiclePhysicState();

        public VehicleWheelSimulate vehicleSimulate;
        [System.NonSerialized]
        public Vector3 startPos = Vector3.zero;
        [System.NonSerialized]
        public Quaternion startRotate = Quaternion.identity;

        [HideInInspector] public BulletVehicle BulltVehicleObj;

        [System.NonSerialized]
        public BRigidBody rigidBody;

        [System.NonSerialized]
        public Vector3 forward;
        [System.NonSerialized]
        public Vector3 up;
        [System.NonSerialized]
        public Vector3 right;

        /// <summary>
        /// Axes take Unity's local defaults, and the wheel simulation is created last, once the
        /// body, axes and state it receives through this instance are set.
        /// </summary>
        public VehicleSimulationData(BRigidBody pRigidBody)
        {
            rigidBody = pRigidBody;
            forward = Vector3.forward;
            up = Vector3.up;
            right = Vector3.right;
            BulltVehicleObj = pRigidBody.gameObject.GetComponent<BulletVehicle>();

            physicState = new VehiclePhysicState();

            vehicleSimulate = new VehicleWheelSimulate(this);
        }

        #region public interface

        public Vector3 GetPosition()
        {
            return RigidBodyUtils.GetPosition(rigidBody);
        }

        public Quaternion GetRotation()
        {
            return RigidBodyUtils.GetRotation(rigidBody);
        }

        public void SetPosition(Vector3 pos)
        {
            rigidBody.SetPosition(pos);
        }
        public void SetRotation(Quaternion rotation)
        {
            rigidBody.SetRotation(rotation);
        }

        public void UpdatePhysics()
        {
            vehicleSimulate.UpdatePhysics();
        }

        /// <summary>
        /// Refreshes each wheel transform by index, from 0 to WheelNumbers - 1.
        /// </summary>
        public void UpdateWheel()
        {
            for (int i = 0; i < vehicleSimulate.WheelNumbers; i++)
            {
                vehicleSimulate.UpdateWheelTransform(i);
            }
        }

        #endregion


        /// <summary>
        /// Leaves vehicleParams untouched, so callers copy inputs separately. physicState is
        /// replaced by the frame's vehicleState, so ground and jump flags follow the frame.
        /// </summary>
        public void UpdateFromStateData(ELNONEX.Networking.Messages.TimeFrameState.PlayerData stateData)
        {
            rigidBody.SetPosition(stateData.position);
            rigidBody.SetRotation(stateData.rotation);
            rigidBody.velocity = stateData.velocity;
            rigidBody.angularVelocity = stateData.angularVelocity;
            physicState = stateData.vehicleState;
        }

        public Transform getTransform()
        {
            return rigidBody.gameObject.transform;
        }

        /// <summary>
        /// Uses the Bullet orientation rather than the Unity transform. For a body yawed 90 degrees
        /// about Y, up stays (0,1,0) while forward becomes (1,0,0).
        /// </summary>
        public Vector3 GetBodyUpVector()
        {
            Quaternion rotation = GetRotation();
            return rotation * up;
        }

        public Vector3 GetBodyRightVector()
        {
            Quaternion rotation = GetRotation();
            return rotation * right;
        }

        public Vector3 GetBodyForwardVector()
        {
            Quaternion rotation = GetRotation();
            return rotation * forward;
        }

        /// <summary>
        /// Returns the body to the world origin with identity rotation and zero linear and angular
        /// velocity.
        /// </summary>
        public void ResetPositionX()
        {
            rigidBody.SetPosition(Vector3.zero);
            rigidBody.SetRotation(Quaternion.identity);
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Boost duration depends on current contact: GroundBoostTime while on the ground,
        /// AirBoostTime otherwise.
        /// </summary>
        public float GetBoostTotalTime()
        {
            if (physicState.isGround)
            {
                return PhysicAttr.GroundBoostTime;
            }
            return PhysicAttr.AirBoostTime;
        }

    }
}
