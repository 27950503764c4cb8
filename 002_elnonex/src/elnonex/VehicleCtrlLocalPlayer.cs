/*
 * Runs client-side prediction for the locally driven vehicle. After each physics step it records
 * the input into a history and sends an input command to the server when the input changed or
 * after several unchanged steps. When an authoritative server state arrives, it drops acknowledged
 * inputs, applies the state, replays up to ten stored inputs through the physics simulation, then
 * blends the replayed result with the pose and velocities from before the correction. A collision
 * flag switches to stronger blend factors until OnUpdate clears it after a short timeout. Boost
 * values from server state are also pushed to the HUD through an event.
 */
using ELNONEX.Networking.Messages;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using static ELNONEX.RB.Enums;
using ELNONEX.Event;
using ELNONEX.Networking.Client;
using ELNONEX.Utils;

namespace ELNONEX
{
    public class VehicleCtrlLocalPlayer : VehicleCtrlPlayer
    {
        //Vars
        protected FixedInputHistory m_inputHistory = new FixedInputHistory(200);
        /// <summary>
        /// Null until the first AfterPhysSimulation stores it, so the very first step never sends a
        /// command.
        /// </summary>
        private VehicleInputParams? m_lastVehicleParams;
        /// <summary>
        /// Counts consecutive steps whose input matched the previous one; reaching
        /// m_ignoreSendServerMax forces a resend.
        /// </summary>
        private int m_ignoreSendServerCount;
        private int m_ignoreSendServerMax = 3;
        /// <summary>
        /// Caps how many stored inputs are replayed per server correction.
        /// </summary>
        private const int MAX_INPUT_SIMULATIONS = 10;
        //lerp when collision object
        private float m_normalLerpRate = 0.1f;
        private float m_collisionLerpTime = 0.5f;

        /// <summary>
        /// Starts at Time.time and grows by Time.deltaTime in OnUpdate, so it tracks elapsed time
        /// against m_collsionOverTime.
        /// </summary>
        private float m_currentCollisionTime;
        private float m_collsionOverTime;
        public bool m_isCollisionCar = false;

        public VehicleCtrlLocalPlayer(VehicleSimulationData vehicleData) : base(vehicleData)
        {
            MainGameDataManager mainGameDataManager = ELNONEX.Utils.Services.Get<MainGameDataManager>();
            // Records this vehicle's team in the shared game data.
            mainGameDataManager.m_RealPlayerTeamType = vehicleData.BulltVehicleObj.TeamType;
        }

        public void SetIsCollision(bool isCollision)
        {
            if (isCollision)
            {
                // Deadline 0.5 s ahead; at Time.time 10.0 the flag clears once the timer reaches
                // 10.5.
                m_collsionOverTime = Time.time + m_collisionLerpTime;
                m_currentCollisionTime = Time.time;
            }

            m_isCollisionCar = isCollision;
        }

        #region Life Cycle

        protected override void InitEventListener()
        {
            base.InitEventListener();

        }

        public override void OnFixedUpdateStarted()
        {
            base.OnFixedUpdateStarted();
        }

        public override void OnFixedUpdate()
        {
            base.OnFixedUpdate();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            m_currentCollisionTime += Time.deltaTime;
            if (m_isCollisionCar && m_currentCollisionTime >= m_collsionOverTime)
            {
                // The flag set in ProcessTimeFrameStateData does not restart the timer, so it is
                // cleared here once the earlier deadline has passed.
                SetIsCollision(false);
            }
        }

        #endregion

        #region Methods

        public override void ProcessTimeFrameStateData(int serialNum, TimeFrameState.PlayerData stateData)
        {
            if (m_vehicleData == null || m_gameStep != GameStep.Playing)
            {
                return;
            }

            // Inputs the server has already applied are removed, so the remaining ones are
            // replayed on top of its state.
            m_inputHistory.DropBefore(serialNum);

            // The pre-correction state is kept so the result can be blended rather than snapped.
            Vector3 lastPos = m_vehicleData.GetPosition();
            Quaternion lastRot = m_vehicleData.GetRotation();
            var lastVel = m_vehicleData.rigidBody.velocity;
            var lastAngle = m_vehicleData.rigidBody.angularVelocity;

            // The vehicle jumps to the server state here; the replay below starts from it.
            m_vehicleData.UpdateFromStateData(stateData);
            m_vehicleData.rigidBody.GetCollisionObject().Activate();
            SetBoostValue(stateData.boostValue);

            var simulateCount = m_inputHistory.GetCount();
            ELNONEX.Utils.Services.Get<NetworkDataManager>().SimulateCount = simulateCount;

            //check collision with ball, ground or vehicle
            EventManager em = Services.Get<EventManager>();
            // Ball contact also triggers the collision events, but only ground or vehicle contact
            // turns on the stronger blending below.
            bool isCollision = stateData.vehicleState.isCollisionBall || stateData.vehicleState.isCollisionGround ||
                               stateData.vehicleState.isCollisionVehicle;
            if (!m_isCollisionCar)
            {
                m_isCollisionCar = stateData.vehicleState.isCollisionGround || stateData.vehicleState.isCollisionVehicle;
            }

            BulletUtils.IsLocalCarSync = true;
            // Replays min(count, 10) inputs; with 14 stored, only the oldest 10 indices are used.
            for (int i = 0; i < simulateCount && i < MAX_INPUT_SIMULATIONS; i++)
            {
                InputHistory.Data data = m_inputHistory.GetData(i);
                if (data == null)
                {
                    continue;
                }

                //update vehicle params
                m_vehicleData.vehicleParams = data.vehicleParams;
                m_vehicleData.UpdatePhysics();

                if (isCollision)
                {
                    // The first replayed step reports false and later ones true; one more true
                    // follows after the loop.
                    em.SendEvent(EGameEvents.SYNC_GET_COLLISION, i == 0 ? false : true);
                }
                //stimulate physic
                BulletUtils.SimulatePhysics();
            }
            BulletUtils.IsLocalCarSync = false;
            if (isCollision)
            {
                em.SendEvent(EGameEvents.SYNC_GET_COLLISION, true);
            }

            float lerpValue = m_normalLerpRate;
            float posCorrection = m_normalLerpRate;
            if (m_isCollisionCar)
            {
                // With collision the position blend moves 0.2 and velocity 0.8 of the way toward
                // the replayed values, instead of 0.1 for both.
                posCorrection = 0.2f; //correction posion
                lerpValue = 0.8f; //use to interpolation
            }

            // Example: old x 0 and replayed x 10 give x 1 normally, or x 2 during collision.
            m_vehicleData.rigidBody.SetPosition(Vector3.Lerp(lastPos, m_vehicleData.GetPosition(), posCorrection));
            m_vehicleData.rigidBody.SetRotation(Quaternion.Lerp(lastRot, m_vehicleData.GetRotation(), posCorrection));
            m_vehicleData.rigidBody.velocity = Vector3.Lerp(lastVel, m_vehicleData.rigidBody.velocity, lerpValue);
            m_vehicleData.rigidBody.angularVelocity = Vector3.Lerp(lastAngle, m_vehicleData.rigidBody.angularVelocity,
                lerpValue);
            // The collision object is activated again after its pose and velocities are
            // overwritten.
            m_vehicleData.rigidBody.GetCollisionObject().Activate();
        }

        public override void AfterPhysSimulation()
        {
            base.AfterPhysSimulation();
            // Every step is recorded, whether or not a command is sent.
            var inputData = RecordInput();
            //fill input params, then send to server
            if (CheckIsNeedToSendServer())
            {
                // Fill serialNum & input param then send to server
                var commandData = new InputCommand.Data();
                commandData.input = m_vehicleParams;
                commandData.serialNumber = inputData.serialNum;
                Services.Get<DedicatedClient>().SendInputCommand(commandData);
            }

            // Cleared after being stored as the last input, so the next step's true value always
            // counts as a change.
            m_vehicleParams.isBicycle = false;
            m_lastVehicleParams = m_vehicleParams;
        }

        #endregion

        #region Input

        InputHistory.Data RecordInput()
        {
            var inputData = GenerateInputData();
            m_inputHistory.Enqueue(inputData);
            return inputData;
        }

        bool CheckIsNeedToSendServer()
        {
            // No comparison is possible before a previous input exists.
            if (m_lastVehicleParams == null)
            {
                return false;
            }

            if (m_gameStep != GameStep.Playing)
            {
                return false;
            }

            var lastInput = m_lastVehicleParams.Value;
            // Fields are compared exactly, so any change in throttle or steering counts as new
            // input.
            bool isSameInput = lastInput.throttle == m_vehicleParams.throttle &&
                               lastInput.steering == m_vehicleParams.steering && lastInput.isBoost == m_vehicleParams.isBoost &&
                               lastInput.isJump == m_vehicleParams.isJump &&
                               lastInput.isBrake == m_vehicleParams.isBrake &&
                               lastInput.isBicycle == m_vehicleParams.isBicycle;

            if (isSameInput)
            {
                m_ignoreSendServerCount++;
            }
            else
            {
                m_ignoreSendServerCount = 0;
            }

            // With input held steady the count goes 1, 2, 3; the third identical step sends and
            // resets, so idle input is still sent every third step.
            if (m_ignoreSendServerCount >= m_ignoreSendServerMax)
            {
                m_ignoreSendServerCount = 0;
                return true;
            }

            // Changed input is sent immediately.
            return !isSameInput;
        }

        bool IsNeedToSimulate(int serialNum, TimeFrameState.PlayerData stateData)
        {
            var latestSentData = m_inputHistory.Peek();
            if (latestSentData == null)
            {
                return true;
            }

            float distPos = Vector3.Distance(stateData.position, latestSentData.position);
            float distRot = Quaternion.Angle(stateData.rotation, latestSentData.rotation);
            float distVel = Vector3.Distance(stateData.velocity, latestSentData.velocity);
            float distAngle = Vector3.Distance(stateData.angularVelocity, latestSentData.angularVelocity);

            if (distPos > 0.1f || distRot > 1f || distVel > 0.1f || distAngle > 1f)
            {
                return true;
            }
            return false;
        }

        #endregion

        protected override void SetBoostValue(float boostValue)
        {
            // After the base call, the stored m_boostValue is broadcast so the HUD shows the
            // server's boost.
            base.SetBoostValue(boostValue);

            EventManager em = ELNONEX.Utils.Services.Get<EventManager>();
            em.SendEvent(EGameEvents.SHOW_VALUE_BOOST_HUD, m_boostValue);
        }
    }
}
