/*
 * Base controller for one simulated vehicle. It holds input parameters, the boost amount, freeze
 * state and the current game step, and it reacts to game events through a listener created in the
 * constructor. Freezing works as a pair of hooks: OnFixedUpdateStarted snapshots position and
 * rotation while frozen, and AfterPhysSimulation then puts back the horizontal position and
 * rotation and zeroes velocities. Boost changes all pass through SetBoostValue, which drops them
 * while boost is disabled. Subclasses override the virtual update, input and notification hooks.
 */
using ELNONEX.Event;
using static ELNONEX.RB.Enums;
using ELNONEX.Networking.Messages;
using ELNONEX.RB.Data;
using ELNONEX.Utils;
using ri;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;

namespace ELNONEX
{
    public class WorldSimulatorConstants
    {
        public const int MAX_NUM_ID_TO_IDX = 20;
        public const int MAX_NUM_VEHICLES = 7;
        public const float POS_LERP_RATE = 0.1f;
        public const float VELOCITY_LERP_RATE = 0.8f;
        public const float STEERING_INCREMENT = 3.0f;
        public const float FORCE_INCREMENT = 3.0f;
    }

    public class VehicleCtrl
    {
        public enum eFlipType
        {
            None = 0,
            Front,
            Back,
            Left,
            Right
        }
        /// <summary>
        /// Created in the constructor; separate from the vehicleParams object inside the simulation
        /// data.
        /// </summary>
        protected VehicleInputParams m_vehicleParams;

        protected VehicleSimulationData m_vehicleData;
        protected GameEventListener m_eventListener;

        protected bool m_lastJumpState = false;

        protected bool m_freeze = false;
        protected bool m_canBoost;
        protected GameStep m_gameStep;
        /// <summary>
        /// Boost is kept between 0 and 100, and these are the starting amounts set at each
        /// countdown.
        /// </summary>
        const int INIT_BOOST_VALUE = 34;
        const int PRACTICE_BOOST_VALUE = 100;
        protected float m_boostValue;
        public float BoostValue { get { return m_boostValue; } }

        public struct VehicleData
        {
            public Vector3 pos;
            public Quaternion rotation;
            public Vector3 velocity;
            public Vector3 angularVelocity;
        }
        /// <summary>
        /// Snapshot that AfterPhysSimulation restores from while frozen.
        /// </summary>
        protected VehicleData m_initPos;

        /// <summary>
        /// InitEventListener is virtual and called here, so an override runs before a derived
        /// class's constructor body.
        /// </summary>
        public VehicleCtrl(VehicleSimulationData targetVehicle)
        {
            m_vehicleData = targetVehicle;
            InitEventListener();
            m_vehicleParams = new VehicleInputParams();
        }

        public virtual void OnUpdate() { }

        public virtual void OnFixedUpdateStarted()
        {
            // Re-taken at every fixed step while frozen, so the vehicle is held where it stood at
            // the start of that step.
            if (m_freeze)
            {
                m_initPos.pos = m_vehicleData.GetPosition();
                m_initPos.rotation = m_vehicleData.GetRotation();
                m_initPos.velocity = m_vehicleData.rigidBody.velocity;
                m_initPos.angularVelocity = m_vehicleData.rigidBody.angularVelocity;
            }
        }

        public virtual void OnFixedUpdate() { }

        public virtual void ProcessTimeFrameStateData(int serialNum, TimeFrameState.PlayerData stateData)
        {
        }

        public virtual void HandleApplyInput(InputCommand.Data inputData)
        {
        }

        public virtual void AfterLocalPlayerSimulate()
        {
        }

        public virtual void AfterPhysSimulation()
        {
            if (m_freeze)
            {
                // Only x and z are restored and y keeps its simulated value: a frozen car at (3,
                // 1, 5) that physics moved to (4, 0.8, 5) ends the step at (3, 0.8, 5).
                Vector3 pos = m_vehicleData.GetPosition();
                pos.x = m_initPos.pos.x;
                pos.z = m_initPos.pos.z;
                m_vehicleData.SetPosition(pos);
                m_vehicleData.SetRotation(m_initPos.rotation);
                m_vehicleData.rigidBody.velocity = Vector3.zero;
                m_vehicleData.rigidBody.angularVelocity = Vector3.zero;
            }
        }

        public int GetId()
        {
            return m_vehicleData.playerId;
        }

        public VehiclePhysicState GetPhysicsState()
        {
            return m_vehicleData.physicState;
        }

        protected virtual void InitEventListener()
        {
            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_GameStepChanged, OnGameStepChanged, 0);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_EatBoostNode, OnEatBoostNode, 0);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_FreezeVehicles, OnFreezeVehicles, 0);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_PutPlayerInGoal, OnPutPlayerInGoal, 0);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_PutPlayerInCenter, OnPutPlayerInCenter, 0);
            m_eventListener.ListenForEvent(EGameEvents.MainGame_PutPlayerInRandomPos, OnPutPlayerInRandomPos, 0);
            m_eventListener.ListenForEvent(EGameEvents.FTUE_SET_CAN_BOOST, OnSetCanBoost, 0);
        }


        public virtual void Destroy()
        {
            m_eventListener.Destroy();
        }

        protected virtual EventResult OnGameStepChanged(object eventData)
        {
            m_gameStep = (GameStep)eventData;
            switch (m_gameStep)
            {
                // Boost is enabled briefly so SetBoostValue accepts the starting amount, then
                // disabled until Playing. A single-player client outside free play with AI starts
                // at 100, any other case at 34. The freeze state is left as it was.
                case GameStep.CountDownToStart:
                    m_canBoost = true;
                    if (Services.Get<NetworkDataManager>().roleType == NetworkDataManager.RoleType.Client &&
                        Services.Get<NetworkDataManager>().IsSinglePlayer() &&
                        Services.Get<NetworkDataManager>().GameMode != GameMode.Practice_FreePlayWithAI)
                    {
                        SetBoostValue(PRACTICE_BOOST_VALUE);
                    }
                    else
                    {
                        SetBoostValue(INIT_BOOST_VALUE);
                    }

                    m_canBoost = false;
                    ResetPhysics();
                    break;
                case GameStep.Playing:
                    m_canBoost = true;
                    m_freeze = false;
                    break;
                case GameStep.Scored:
                    m_freeze = false;
                    m_canBoost = true;
                    break;
                // Any step other than countdown, playing or scored freezes the vehicle and
                // disables boost.
                default:
                    m_freeze = true;
                    m_canBoost = false;
                    break;
            }
            return null;
        }

        void ResetPhysics()
        {
            // Puts the physics state back on the ground with every jump and bicycle flag cleared.
            m_vehicleData.physicState.isGround = true;
            m_vehicleData.physicState.isJump = false;
            m_vehicleData.physicState.isDoubleJump = false;
            m_vehicleData.physicState.isBicycle = false;
        }

        EventResult OnSetCanBoost(object eventData)
        {
            m_canBoost = (bool)eventData;
            return null;
        }

        EventResult OnEatBoostNode(object eventData)
        {
            EatBoostNodeData data = (EatBoostNodeData)eventData;
            // The event is broadcast, so every controller except the one whose vehicle ID matches
            // ignores it.
            if (m_vehicleData.BulltVehicleObj.GetUniqueID() != data.VehicleId) return null;

            float value = m_boostValue;
            value += data.BoostValue;
            // For example 90 plus a 34-point node clamps to 100.
            value = Mathf.Clamp(value, 0f, 100f);
            // The hook receives the node's full amount, not the amount actually gained, and runs
            // even when SetBoostValue then ignores the change.
            NotifyBoostNodeValue(data.BoostValue);
            SetBoostValue(value);
            return null;
        }

        EventResult OnFreezeVehicles(object eventData)
        {
            bool isFreeze = true;
            // A null payload means freeze.
            if (eventData != null) { isFreeze = (bool)eventData; }
            m_freeze = isFreeze;
            if (m_freeze)
            {
                // Takes the snapshot at once so the next AfterPhysSimulation has a pose to
                // restore.
                OnFixedUpdateStarted();
            }
            else
            {
                // Unfreezing resets the rotation to identity but leaves the position alone.
                m_vehicleData.SetRotation(Quaternion.identity);
            }
            return null;
        }

        EventResult OnPutPlayerInGoal(object eventData)
        {
            // Chooses the spot from the default player team constant, not from this vehicle's
            // team, so every vehicle that handles the event is sent to the same goal.
            if (MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE == ri.MainGame.TeamType.Blue)
            {
                m_vehicleData.SetPosition(new Vector3(0, 0, -20.0f));
                m_vehicleData.SetRotation(Quaternion.identity);
            }
            else
            {
                m_vehicleData.SetPosition(new Vector3(0, 0, 20.0f));
                m_vehicleData.SetRotation(Quaternion.Euler(0, 180f, 0));
            }
            m_vehicleData.rigidBody.velocity = Vector3.zero;
            m_vehicleData.rigidBody.angularVelocity = Vector3.zero;
            return null;
        }

        EventResult OnPutPlayerInCenter(object eventData)
        {
            m_vehicleData.SetPosition(new Vector3(0, 0, 0));
            if (MainGameDataManager.DEFAULT_PLAYER_TEAM_TYPE == ri.MainGame.TeamType.Blue)
            {
                m_vehicleData.SetRotation(Quaternion.identity);
            }
            else
            {
                m_vehicleData.SetRotation(Quaternion.Euler(0, 180f, 0));
            }

            m_vehicleData.rigidBody.velocity = Vector3.zero;
            m_vehicleData.rigidBody.angularVelocity = Vector3.zero;
            return null;
        }

        EventResult OnPutPlayerInRandomPos(object eventData)
        {
            // Picks a side with about even odds: z is +10 and facing 180° on one side, or z is -10
            // and facing 0° on the other, with x random in [-6, 6] and a height of 0.04.
            bool isPlayerUp = Random.Range(-10f, 10f) > 0.0f ? true : false;
            Vector3 pos = new Vector3(Random.Range(-6f, 6f), 0.04f, isPlayerUp ? 10.0f : -10.0f);
            Quaternion rotation = isPlayerUp
                ?   Quaternion.Euler(new Vector3(0, 180f, 0))
                :   Quaternion.Euler(Vector3.zero) ;

            m_vehicleData.SetPosition(pos);
            m_vehicleData.SetRotation(rotation );
            
            m_vehicleData.rigidBody.velocity = Vector3.zero;
            m_vehicleData.rigidBody.angularVelocity = Vector3.zero;

            return null;
        }

        protected virtual void SetBoostValue(float boostValue)
        {
            // A value equal to the current one, or any value while boost is disabled, is dropped.
            if (boostValue == m_boostValue || !m_canBoost) return;
            m_boostValue = boostValue;
        }
        
        protected virtual void NotifyBoostNodeValue(float boostValue) { }
    }
}
