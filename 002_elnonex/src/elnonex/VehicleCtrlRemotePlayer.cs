/*
 * Moves a remotely controlled vehicle with local physics and corrects it from server state frames.
 * OnFixedUpdateStarted clears m_hasServerState and snapshots pose and velocities.
 * ProcessTimeFrameStateData stores the newest frame, copies its inputs and snaps the body to it.
 * OnFixedUpdate runs the local simulation with those inputs. AfterLocalPlayerSimulate blends from
 * the snapshot toward the stored frame, so the snapshot must be taken earlier in the same step,
 * and m_hasServerState limits correction to steps where a frame arrived after it.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using static ELNONEX.RB.Enums;
using ELNONEX.Event;
using ELNONEX.Utils;
using ELNONEX.RB.Data;
using ELNONEX.Networking.Messages;

namespace ELNONEX
{
    public class VehicleCtrlRemotePlayer  : VehicleCtrl
    {
        ELNONEX.Networking.Messages.TimeFrameState.PlayerData m_lastStateData;
        /// <summary>
        /// Pre-step snapshot used as the blend origin in AfterLocalPlayerSimulate.
        /// </summary>
        Vector3 m_prevPos;
        Quaternion m_prevRotation;
        Vector3 m_preVelocity;
        Vector3 m_preAngularVelocity;
        bool m_hasServerState = false;
        public VehicleCtrlRemotePlayer(VehicleSimulationData targetVehicle) : base(targetVehicle)
        {

        }

        private bool NeedRemotePlayerSimulate()
        {
            return false;
        }
        protected override void InitEventListener()
        {
            base.InitEventListener();
        }

        #region EventProcess
        private EventResult OnOfflineSimulate(object eventData)
        {
            if (this == null)
            {
                return null;
            }
            if (m_gameStep != GameStep.Playing)
            {
                return null;
            }
            if (m_vehicleData.vehicleParams.isJump == m_lastJumpState)
            {
                m_vehicleData.vehicleParams.isJump = false;
            }
            m_lastJumpState = m_vehicleData.vehicleParams.isJump;
            m_vehicleData.UpdatePhysics();
            return null;
        }
        #endregion

        /// <summary>
        /// Frames are dropped unless vehicle data exists and the game is in the Playing step; a
        /// dropped frame causes no correction this step.
        /// </summary>
        public override void ProcessTimeFrameStateData(int serialNum, ELNONEX.Networking.Messages.TimeFrameState.PlayerData stateData)
        {
            if (m_vehicleData != null)
            {
                if (m_gameStep == GameStep.Playing)
                {
                    m_hasServerState = true;
                    m_lastStateData = stateData;
                    // Remote inputs replace the local ones, so the following local simulation
                    // steers and jumps as the remote player did.
                    m_vehicleData.vehicleParams = stateData.vehicleParams;
                    m_vehicleData.UpdateFromStateData(stateData);
                }
            }
        }

        public override void OnFixedUpdate()
        {
            base.OnFixedUpdate();

            m_vehicleData.UpdatePhysics();
        }

        public override void AfterLocalPlayerSimulate()
        {
            base.AfterLocalPlayerSimulate();
            if (m_hasServerState)
            {
                // fix position
                bool isContact = m_lastStateData.vehicleState.isCollisionGround || m_lastStateData.vehicleState.isCollisionVehicle;
                if (isContact)
                {
                    m_vehicleData.UpdateFromStateData(m_lastStateData);
                }
                else
                {
                    m_vehicleData.SetPosition(Vector3.Lerp(m_prevPos, m_lastStateData.position, 0.4f));
                    m_vehicleData.SetRotation(Quaternion.Lerp(m_prevRotation, m_lastStateData.rotation, 0.4f));
                    m_vehicleData.rigidBody.velocity = Vector3.Lerp(m_preVelocity, m_lastStateData.velocity, 0.8f);
                    m_vehicleData.rigidBody.angularVelocity = Vector3.Lerp(m_preAngularVelocity, m_lastStateData.angularVelocity, 0.8f);
                }
                // isJump survives only when it differs from the value stored on the previous pass,
                // so a true repeated on consecutive passes is cleared the second time.
                if (m_vehicleData.vehicleParams.isJump == m_lastJumpState)
                {
                    m_vehicleData.vehicleParams.isJump = false;
                }
                m_lastJumpState = m_vehicleData.vehicleParams.isJump;
                // Wakes the Bullet collision object so it keeps being simulated after its state
                // was written directly.
                m_vehicleData.rigidBody.GetCollisionObject().Activate();
            }
        }

        public override void OnFixedUpdateStarted()
        {
            base.OnFixedUpdateStarted();
            // Cleared each step so a stale frame is not applied again in AfterLocalPlayerSimulate.
            m_hasServerState = false;
            m_prevPos = m_vehicleData.GetPosition();
            m_prevRotation = m_vehicleData.GetRotation();
            m_preVelocity = m_vehicleData.rigidBody.velocity;
            m_preAngularVelocity = m_vehicleData.rigidBody.angularVelocity;
        }


    }
}
