/*
 * Turns the local player's touch-control events into the vehicle's driving parameters on each
 * physics step. The handlers registered in InitEventListener only record button and stick state in
 * fields. OnFixedUpdate then calls UpdateInput, which detects jump edges, drains boost and plays
 * its sounds, detects drift braking, ramps the throttle and smooths the stick into steering. After
 * that, OnFixedUpdate hands m_vehicleParams to m_vehicleData and steps the physics. Match
 * variables are read at construction and again whenever MatchVariablesChanged fires, and Reset
 * clears held input when the countdown starts.
 */
using System;
using Beebyte.Obfuscator;
using ELNONEX;
using ELNONEX.Event;
using ELNONEX.Networking.Messages;
using static ELNONEX.RB.Enums;
using ELNONEX.Utils;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Quaternion = UnityEngine.Quaternion;
using ELNONEX.Service;

/// <summary>
/// 車コンポーネント
/// </summary>
namespace ELNONEX
{
    [Skip]
    public class VehicleCtrlPlayer : VehicleCtrl
    {
        /// <summary>
        /// Counter read by GetSerialNum and advanced on each call.
        /// </summary>
        private int m_serailNum = 0;
        /// <summary>
        /// Extra steering ramp per fixed step on the ground, added to m_ctrlSensitiveStep in
        /// AdjustAxisBySensitive.
        /// </summary>
        private float m_sensitivityPercent = 0f;
        /// <summary>
        /// Same as m_sensitivityPercent, but used while the vehicle is not grounded.
        /// </summary>
        private float m_sensitivityPercentAir = 0f;
        /// <summary>
        /// Raw stick vector from the VirtualJoystick_Move event. AdjustAxisBySensitive uses only
        /// its sign per axis.
        /// </summary>
        private Vector2 m_deltaMove = Vector2.zero;
        /// <summary>
        /// Smoothed stick value in -1..1 that moves toward m_deltaMove by a fixed step each physics
        /// update and becomes the steering.
        /// </summary>
        private Vector2 m_currentdeltaMove = Vector2.zero;
        /// <summary>
        /// True when the stick lies inside the upper triangle, meaning the push is mostly vertical.
        /// </summary>
        private bool m_isJoystickUp;
        private bool m_isJoystickDown;

        /// <summary>
        /// Seconds the gas has been held. Drives the ease-in curve in UpdateThrottleValue and
        /// returns to 0 on release.
        /// </summary>
        private float m_lastGasPressedTime = 0f;
        /// <summary>
        /// 1 = forward, -1 = backward, 0 = no drive input. UpdateThrottleValue turns this into the
        /// throttle sign.
        /// </summary>
        private int m_moveStatus;
        private bool m_useJoyStick = false;
        private bool m_dashBtnPress = false;
        private bool m_isBoostBtnClick = false;
        /// <summary>
        /// Armed on boost release and while boost remains, so the empty-boost sound plays once per
        /// press instead of every step.
        /// </summary>
        private bool m_isCanPlayNoBoostSFX = false;

        /// <summary>
        /// Apex and base corners of two stick-space triangles. The upper one spans y 0..1.2 and x
        /// ±0.75 at the top, and the lower one mirrors it below the origin.
        /// </summary>
        private Vector2 m_joystickZeroTop = new Vector2(0f, 0f);
        private Vector2 m_joystickRightTop = new Vector2(0.75f, 1.2f);
        private Vector2 m_joystickLeftTop = new Vector2(-0.75f, 1.2f);
        private Vector2 m_joystickZeroBottom = new Vector2(0f, 0f);
        private Vector2 m_joystickRightBottom = new Vector2(0.75f, -1.2f);
        private Vector2 m_joystickLeftBottom = new Vector2(-0.75f, -1.2f);
        /// <summary>
        /// Base amount the smoothed stick moves per fixed step before sensitivity is added.
        /// </summary>
        private float m_ctrlSensitiveStep = 0.01f;

        /// <summary>
        /// Set when a replay loop starts. While set, goals no longer vibrate.
        /// </summary>
        private bool m_isLoopPlay = false;

        private ERespawnType m_respawnType;

        private bool m_bAssistDrive = false;
        private bool m_bAssistShowAngle = false;
        private float m_fAssistDriveAngle = 0f;
        private float m_fAssistDriveRange = 0f;
        private float m_fAssistDriveSecondRange = 0f;
        private float m_fAssistDriveOutRangeSensitive = 0f;
        private float m_fSecondRangeSensitive = 0f;

        /// <summary>
        /// Debug switch. It cancels boost drain only in single player when EntryFee is 0 or less.
        /// </summary>
        private bool _bUnlimitedBoost = true;

        /// <summary>
        /// Time.time of the most recent step on which isJump was seen, compared against
        /// BicycleJumpInterval.
        /// </summary>
        private float m_lastJumpTime = 0f;

        private bool m_blockAssistDrive = false;

        /// <summary>
        /// Held state of the forward and backward buttons, kept separately so that releasing one
        /// button falls back to the other if it is still held.
        /// </summary>
        private bool m_isTempForward;
        private bool m_isTempBackward;
        
        /// <summary>
        /// Tutorial target set by FTUE_BILL_SPAWN. This controller destroys it in Destroy.
        /// </summary>
        private GameObject m_ftueTargetObj = null;
        
        public VehicleCtrlPlayer(VehicleSimulationData vehicleData) :
            base(vehicleData)
        {
            // Reads the assist-drive settings before any event can arrive.
            SyncDataFromMatchVariables();
            
            // 調整用コンポーネント
            if (Services.Get<NetworkDataManager>().IsSinglePlayer() && ServiceLocator<GameSettingsService>.Instance.Data.IsDebugMode)
            {
                // The tuning component is added only in single-player sessions with debug mode on.
                vehicleData.BulltVehicleObj.gameObject.AddComponent<CarAssistDriveInfo>();
            }

            // Maps the settings slider to a per-step ramp, halved. For example, a setting of 100
            // gives (100 - 25) / 150 / 2 = 0.25, and 25 gives 0.
            m_sensitivityPercent = (ServiceLocator<GameSettingsService>.Instance.Data.JoystickSensitity - 25f) / 150f;
            m_sensitivityPercent = m_sensitivityPercent / 2f;
            m_sensitivityPercentAir = (ServiceLocator<GameSettingsService>.Instance.Data.JoystickSensitityAir - 25f) / 150f;
            m_sensitivityPercentAir = m_sensitivityPercentAir / 2f;
        }

        public ERespawnType RespawnType
        {
            get
            {
                // Read by the boost handler, where CRASH makes boost presses ignored.
                return m_respawnType;
            }
            set
            {
                m_respawnType = value;
            }
        }
        
        

        protected override void InitEventListener()
        {
            base.InitEventListener();

            // Pressing forward sets status 1. Releasing it falls back to -1 if backward is still
            // held, otherwise to 0.
            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Forward, (eventData) =>
            {
                bool value = (bool) eventData;
                m_moveStatus = value ? 1 : 0;
                
                if (m_isTempBackward && value == false)
                {
                    m_moveStatus = -1;
                }

                m_isTempForward = value;
                
                m_useJoyStick = m_moveStatus != 0 ? true : false;

                return null;
            });

            // Mirror of the forward handler. Releasing backward falls back to 1 if forward is
            // still held.
            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Backward, (eventData) =>
            {
                bool value = (bool)eventData;
                m_moveStatus = value ? -1 : 0;

                if (m_isTempForward && value == false)
                {
                    m_moveStatus = 1;
                }

                m_isTempBackward = value;
                
                m_useJoyStick = m_moveStatus != 0 ? true : false;

                return null;
            });

            // The ball, hit by the player's car, asks whether it is boosting.
            m_eventListener.ListenForEvent(EGameEvents.MainGame_IsBoosting, (eventData) =>
            {
                return new EventResult(true, m_vehicleParams.isBoost);
            });

            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Jump, (eventData) =>
            {
                m_vehicleParams.isJump = (bool) eventData;
                m_useJoyStick = (bool) eventData;
                return null;
            });

            // Boost presses are dropped entirely while respawning after a crash.
            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Boost, (eventData) =>
            {
                if (m_respawnType == ERespawnType.CRASH)
                {
                    return null;
                }

                bool value = (bool) eventData;

                m_isBoostBtnClick = value;
                m_vehicleParams.isBoost = value;
                
                if (m_vehicleParams.isBoost)
                {
                    // Boosting forces full forward throttle. UpdateThrottleValue returns early
                    // while isBoost is set, so this value stands.
                    m_vehicleParams.throttle = 1f;
                    m_useJoyStick = value;
                }
                else
                {
                    // On release, throttle drops to 0 and the drive direction is rebuilt from
                    // whichever direction button is still held.
                    m_vehicleParams.throttle = 0f;
                    if (m_isTempForward)
                    {
                        m_moveStatus = 1;
                    }
                    else if (m_isTempBackward)
                    {
                        m_moveStatus = -1;
                    }
                    else
                    {
                        m_moveStatus = 0;
                    }
                }

                if (!m_isBoostBtnClick)
                {
                    // A release re-arms the empty-boost sound for the next press.
                    m_isCanPlayNoBoostSFX = true;
                }

                return null;
            });

            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Break, (eventData) =>
            {
                m_vehicleParams.isBrake = (bool) eventData;
                m_useJoyStick = (bool) eventData;
                return null;
            });

            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_Move, (eventData) =>
            {
                GameEvents.EventJoyStickMoveData data = (GameEvents.EventJoyStickMoveData) eventData;
                // Only stored here. Steering is derived from it later in AdjustAxisBySensitive.
                m_deltaMove = data.DeltaMove;
                return null;
            });

            m_eventListener.ListenForEvent(EGameEvents.MainGame_Goal, (eventData) =>
            {
                if (!m_isLoopPlay)
                {
                    Services.Get<VibrationService>().PlayVibration(VibrationService.VibrationType.GOAL);
                }

                return null;
            });
            
            // Toggles _bUnlimitedBoost, which UpdateInput checks only for free-entry single-player
            // matches.
            m_eventListener.ListenForEvent(EGameEvents.MainGame_DebugUnlimited, (eventData) =>
            {
                this._bUnlimitedBoost = (bool)eventData;
                
                return null;
            });

            m_eventListener.ListenForEvent(EGameEvents.MainGame_MatchVariablesChanged, HandleMatchVariablesChanged);

            m_eventListener.ListenForEvent(EGameEvents.VirtualJoystick_DashBtn, OnDashBtnPress);

            m_eventListener.ListenForEvent(EGameEvents.Replay_LoopStart, (eventData) =>
            {
                m_isLoopPlay = true;
                return null;
            });
            
            m_eventListener.ListenForEvent(EGameEvents.FTUE_BILL_SPAWN, OnFtueBillSpawn);
        }

        public override void Destroy()
        {
            base.Destroy();
            
            // The tutorial target is owned by this controller once received, so it is destroyed
            // along with it.
            if (m_ftueTargetObj != null)
            {
                UnityEngine.Object.Destroy(m_ftueTargetObj);
            }
        }

        private EventResult OnFtueBillSpawn(object eventData)
        {
            m_ftueTargetObj = (GameObject)eventData;

            return null;
        }

        private EventResult OnDashBtnPress(object eventData)
        {
            m_dashBtnPress = (bool) eventData;
            return null;
        }

        private EventResult HandleMatchVariablesChanged(object eventData)
        {
            SyncDataFromMatchVariables();
            return null;
        }

        protected override EventResult OnGameStepChanged(object eventData)
        {
            base.OnGameStepChanged(eventData);

            // Only the countdown step is handled. It clears held input so nothing pressed in the
            // previous round carries over.
            switch (m_gameStep)
            {
                case GameStep.CountDownToStart:
                    Reset();
                    break;
            }

            return null;
        }

        /// <summary>
        /// Clears every held button, throttle, steering and drive status, then asks the camera to
        /// reset. The smoothed stick in m_currentdeltaMove is left as it is.
        /// </summary>
        public void Reset()
        {
            m_isTempForward = false;
            m_isTempBackward = false;
            m_vehicleParams.throttle = 0f;
            m_vehicleParams.isJump = false;
            m_vehicleParams.isBoost = false;
            m_vehicleParams.isBrake = false;
            m_vehicleParams.steering = Vector2.zero;
            m_dashBtnPress = false;
            m_moveStatus = 0;

            m_isBoostBtnClick = false;

            Services.Get<EventManager>().SendEvent(EGameEvents.Match_ResetCamera);
        }

        private void SyncDataFromMatchVariables()
        {
            MatchVariablesDataObject MVObject = Services.Get<MatchVariablesDataObject>();

            m_bAssistShowAngle = MVObject.ShowTriggerAngle;
            // Assist driving is on only when both the player's setting and the match variable
            // allow it.
            m_bAssistDrive = ServiceLocator<GameSettingsService>.Instance.Data.CarAssistDrive && MVObject.OpenAssistDrive;
            m_fAssistDriveRange = MVObject.CarAssistDriveRangeValue;
            m_fAssistDriveSecondRange = MVObject.AssistDriveSecondRangeValue;
            m_fSecondRangeSensitive = MVObject.AssistDriveSecondRangeSensitive;
            m_fAssistDriveOutRangeSensitive = MVObject.CarAssistDriveOutRangeSensitive;
            m_fAssistDriveAngle = MVObject.CarAssistDriveTriggerAngle;
        }

        public override void OnUpdate()
        {
        }

        public override void OnFixedUpdate()
        {
            // At game over the input pipeline is skipped. Throttle and steering are zeroed, but
            // physics still steps so the car coasts to a stop.
            if (m_gameStep == GameStep.GameOver)
            {
                m_vehicleData.vehicleParams.throttle = 0;
                m_vehicleData.vehicleParams.steering = Vector2.zero;
                m_vehicleData.UpdatePhysics();
                return;
            }

            base.OnFixedUpdate();

            // Input must be resolved before the parameters are handed to the simulation on the
            // next line.
            UpdateInput();

            // 車状態を更新
            m_vehicleData.vehicleParams = m_vehicleParams;
            m_vehicleData.UpdatePhysics();
        }


        int GetSerialNum()
        {
            // Post-increment, so it returns 0, 1, 2, ... in call order.
            return m_serailNum++;
        }

        /// <summary>
        /// Builds one history entry that pairs the current parameters with the rigidbody's pose and
        /// velocities and a fresh serial number.
        /// </summary>
        protected InputHistory.Data GenerateInputData()
        {
            var inputData = new InputHistory.Data();
            inputData.serialNum = GetSerialNum();
            inputData.vehicleParams = m_vehicleParams;
            inputData.position = m_vehicleData.GetPosition();
            inputData.rotation = m_vehicleData.GetRotation();
            inputData.velocity = m_vehicleData.rigidBody.velocity;
            inputData.angularVelocity = m_vehicleData.rigidBody.angularVelocity;
            return inputData;
        }
        
        
        protected void UpdateInput()
        {
            // isBicycle is set when isJump is seen again within BicycleJumpInterval seconds of the
            // last step it was seen.
            if (m_vehicleParams.isJump)
            {
                if (Time.time - m_lastJumpTime <= Services.Get<MatchVariablesDataObject>().BicycleJumpInterval)
                {
                    m_vehicleParams.isBicycle = true;
                }
                m_lastJumpTime = Time.time;
            }
            // Edge detection: when isJump matches the previous step's value it is cleared. A press
            // is therefore passed on for one step only, and m_lastJumpState records what was
            // actually sent.
            if (m_lastJumpState == m_vehicleParams.isJump)
            {
                m_vehicleParams.isJump = false;
            }
            m_lastJumpState = m_vehicleParams.isJump;
            // Boost logic runs only when the base class allows boosting or a tutorial is running.
            if (m_canBoost || FtueStatus.ShouldStart())
            {
                if (m_vehicleParams.isBoost && Services.Get<NetworkDataManager>().IsSinglePlayer())
                {
                    // Drain per fixed step so that a full 100 lasts GetBoostTotalTime seconds. For
                    // example, with 2 s and a 0.02 s step, 100 / (2 / 0.02) = 1 per step.
                    float boostComsumePercent = 100 / (m_vehicleData.GetBoostTotalTime() / Time.fixedDeltaTime);
                    
                    if (Services.Get<MainGameDataManager>().EntryFee <= 0)
                    {
                        if (this._bUnlimitedBoost)
                        {
                            boostComsumePercent = 0;
                        }
                    }
                    
                    float boostValue = m_boostValue;
                    boostValue -= boostComsumePercent;
                    // Floored at 0 so that the empty branch below is reached.
                    boostValue = Mathf.Max(0, boostValue);
                    SetBoostValue(boostValue);
                }

                // While boost remains and the button is held, boosting continues and the empty
                // sound is re-armed.
                if (m_boostValue > 0 && m_isBoostBtnClick)
                {
                    m_vehicleParams.isBoost = true;
                    m_isCanPlayNoBoostSFX = true;
                    SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_BOOST_2, false, false, 0f, 0.5f, 1f);
                }
                else if (m_boostValue <= 0 && m_isBoostBtnClick)
                {
                    m_vehicleParams.isBoost = false;
                    // With boost empty but the button still held, the car keeps driving forward at
                    // normal throttle instead of stopping.
                    m_moveStatus = 1;
                    SetBoostValue(0);
                    if (m_isCanPlayNoBoostSFX)
                    {
                        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_NO_BOOST, false, false, 0f, 0.5f, 1f);
                        m_isCanPlayNoBoostSFX = false;
                    }
                }
            }

            // ブレーキ入力の判定
            if (Vector3.Dot(m_vehicleData.GetBodyForwardVector(), m_vehicleData.rigidBody.velocity.normalized) > 0)
            {
                bool isBrading = m_vehicleParams.throttle < 0 ? true : false;

                // Reverse throttle with any steering counts as a drift brake. The steering here is
                // still last step's value, because AdjustAxisBySensitive writes it later.
                m_vehicleParams.isBrake = isBrading && Mathf.Abs(m_vehicleParams.steering.x) > 0f;
                
                if (m_vehicleData.physicState.isGround)
                {
                    //ブレーキ音処理（ドリフト音）

                    if (m_vehicleParams.isBrake)
                    {
                        SoundManager.Instance.StopSfx(SoundManager.SFX_DEFINE.SFX_BRAKES);
                        SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_TIRE_SQUEEL_LOOP,false,true,0f,0.5f,1f);
                    }
                    else
                    {
                        SoundManager.Instance.StopSfx(SoundManager.SFX_DEFINE.SFX_TIRE_SQUEEL_LOOP);
                    }
                }
            }

            m_vehicleParams.shootAsist = ServiceLocator<GameSettingsService>.Instance.Data.CarShootAssist;

            // Order matters. The gas ramp sets the throttle, then the simple controller may
            // override it to full forward, and steering is written last.
            UpdateThrottleValue();
            UpdateTorottleBySimpleController();
            AdjustAxisBySensitive();
        }

        private void ShowAssistDriveTriggerRange()
        {
            // Positions two guide lines from the car, 10 units out along its forward direction
            // rotated by minus and plus half the trigger angle. They are shown only when
            // m_bAssistShowAngle is set.
            if (m_vehicleData.BulltVehicleObj.AssistDriveLineObjs != null)
            {
                Transform tmpTransform = m_vehicleData.getTransform();
                for (int i = 0; i < 2; i++)
                {
                    m_vehicleData.BulltVehicleObj.AssistDriveLineObjs[i].gameObject.SetActive(m_bAssistShowAngle);
                    m_vehicleData.BulltVehicleObj.AssistDriveLineObjs[i].SetPosition(0, tmpTransform.position);

                    Quaternion tmpQ = Quaternion.AngleAxis(m_fAssistDriveAngle * 0.5f, Vector3.up);
                    if (i % 2 == 0)
                    {
                        tmpQ = Quaternion.AngleAxis(-m_fAssistDriveAngle * 0.5f, Vector3.up);
                    }
                    m_vehicleData.BulltVehicleObj.AssistDriveLineObjs[i].SetPosition(1, tmpTransform.position + 10 * (tmpQ * tmpTransform.forward));
                }
            }
        }

        public void SetBlockAssistDrive(bool data)
        {
            // Read by the assist-drive logic, which returns early while this is set.
            m_blockAssistDrive = data;
        }

        private void AsistDrive()
        {
            ShowAssistDriveTriggerRange();

            if (m_blockAssistDrive)
            {
                return;
            }
            if (m_vehicleParams.throttle <= 0)
            {
                return;
            }
            if (m_vehicleData.vehicleSimulate.GetCurrentSpeed() <= 0.1f)
            {
                return;
            }
            if (!m_vehicleData.vehicleSimulate.IsFullGround())
            {
                return;
            }

            bool isAimForTutorialBill = false;
            Vector3 ballPos;
            if (FtueStatus.ShouldStart() && m_ftueTargetObj != null)
            {
                isAimForTutorialBill = true;
                ballPos = m_ftueTargetObj.transform.position;
            }
            else
            {
                ballPos = Services.Get<MainGameDataManager>().Ball.RootTrans.position;
            }
            
            Vector3 selfPos = m_vehicleData.getTransform().position;
            Vector3 selfForwardDir = m_vehicleData.getTransform().forward;
            if (Vector3.Dot(selfForwardDir, ballPos - selfPos) < 0)
            {
                return;
            }
            MatchVariablesDataObject matchVariablesDataObject = Services.Get<MatchVariablesDataObject>();
            float distance = Vector3.Distance(ballPos, selfPos);

            if (distance <= m_fAssistDriveRange)
            {
                m_vehicleParams.steering.x = Mathf.Clamp(m_vehicleParams.steering.x, -0.5f, 0.5f); // param
            }
            else if (distance > m_fAssistDriveRange && distance <= m_fAssistDriveSecondRange)
            {
                if (Mathf.Abs(m_deltaMove.x) == 0)
                {
                    return;
                }

                tmpV.x = ballPos.x - selfPos.x;
                tmpV.y = 0;
                tmpV.z = ballPos.z - selfPos.z;

                float tmpf = Mathf.Abs(Vector3.Angle(tmpV, selfForwardDir));
                if (tmpf < matchVariablesDataObject.AssistDriveMiddleIgnoreAngle)
                {
                    return;
                }

                Vector3 tmpCrossV = Vector3.Cross(tmpV, selfForwardDir);
                // The stick turns away from the target, so the code only softens steering to
                // ±0.4 when the target is inside the trigger cone.
                if ((tmpCrossV.y > 0 && m_deltaMove.x > 0) || (tmpCrossV.y < 0 && m_deltaMove.x < 0))
                {
                    if (tmpf < m_fAssistDriveAngle * 0.5f)
                    {
                        m_vehicleParams.steering.x = Mathf.Clamp(m_vehicleParams.steering.x, -0.4f, 0.4f); // param
                    }
                    return;
                }

                if (!isAimForTutorialBill)
                {
                    ballPos = GetForceAimBallScale();
                }
                
                float roughTurnMaxSteering = matchVariablesDataObject.AssistDriveSharpTurnEnable ? matchVariablesDataObject.AssistDriveSecondRangeMaxSteering : 1;
                Assist_Drive(ballPos, m_fSecondRangeSensitive,
                    roughTurnMaxSteering, true);
            }
            else
            {
                if (!m_bAssistDrive)
                {
                    return;
                }

                if (Mathf.Abs(m_deltaMove.x) == 0)
                {
                    float tmpf = Vector3.Angle(selfForwardDir, ballPos - selfPos);
                    
                    if (Mathf.Abs(tmpf) > m_fAssistDriveAngle * 0.5f)
                    {
                        return;
                    }

                    if (!isAimForTutorialBill)
                    {
                        ballPos = GetForceAimBallScale();
                    }
                    Assist_Drive(ballPos, m_fAssistDriveOutRangeSensitive, 1, false);
                }
            }
        }

        void AdjustAxisBySensitive()
        {
            // The triangle tests apply only to the two joystick layouts. Other control types never
            // count as vertical pushes.
            if (Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType == ri.Joystick.JoyStickType.JoyStick ||
                Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType == ri.Joystick.JoyStickType.JoyStickMoba)
            {
                // 上下感度補正
                m_isJoystickUp = CheckPointInTriangle(m_joystickZeroTop, m_joystickRightTop, m_joystickLeftTop, m_deltaMove);
                // A centred stick (0,0) sits on the shared apex and tests as inside both
                // triangles.
                m_isJoystickDown = CheckPointInTriangle(m_joystickZeroBottom, m_joystickRightBottom, m_joystickLeftBottom, m_deltaMove);
            }
            else
            {
                m_isJoystickUp = false;
                m_isJoystickDown = false;
            }

            // Ground and air use different ramp speeds. For example, a step of 0.01 plus 0.24
            // gives 0.25 per step, so full lock is reached in 4 steps.
            float sensitiveInAir = m_vehicleData.physicState.isGround ? m_sensitivityPercent : m_sensitivityPercentAir;
            if (m_isJoystickUp || m_isJoystickDown)
            {
                // For a mostly vertical push, x is lowered and floored at 0. A positive value
                // eases off step by step, and a negative value snaps to 0.
                m_currentdeltaMove.x -= m_ctrlSensitiveStep + sensitiveInAir;
                m_currentdeltaMove.x = Mathf.Max(m_currentdeltaMove.x, 0f);
            }            
            else if (m_deltaMove.x == 0 && m_currentdeltaMove.x != 0)
            {
                // When the stick is released, the value moves back toward 0 and is clamped at 0 so
                // it cannot overshoot to the other side.
                if (m_currentdeltaMove.x > 0)
                {
                    m_currentdeltaMove.x -= m_ctrlSensitiveStep + sensitiveInAir;
                    m_currentdeltaMove.x = Mathf.Max(m_currentdeltaMove.x, 0f);
                }
                else if (m_currentdeltaMove.x < 0)
                {
                    m_currentdeltaMove.x += m_ctrlSensitiveStep + sensitiveInAir;
                    m_currentdeltaMove.x = Mathf.Min(m_currentdeltaMove.x, 0f);
                }
            }
            else if (m_deltaMove.x > 0)
            {
                // When pushed, the value ramps by a fixed amount each step whatever the stick's
                // magnitude. Only the sign of m_deltaMove matters.
                m_currentdeltaMove.x += m_ctrlSensitiveStep + sensitiveInAir;
            }
            else if (m_deltaMove.x < 0)
            {
                m_currentdeltaMove.x -= m_ctrlSensitiveStep + sensitiveInAir;
            }

            m_currentdeltaMove.x = Mathf.Clamp(m_currentdeltaMove.x, -1, 1); 

            // Same release-and-ramp rule for y, without the triangle test.
            if (m_deltaMove.y == 0 && m_currentdeltaMove.y != 0)
            {
                if (m_currentdeltaMove.y > 0)
                {
                    m_currentdeltaMove.y -= m_ctrlSensitiveStep + sensitiveInAir;
                    m_currentdeltaMove.y = Mathf.Max(m_currentdeltaMove.y, 0f);
                }
                else if (m_currentdeltaMove.y < 0)
                {
                    m_currentdeltaMove.y += m_ctrlSensitiveStep + sensitiveInAir;
                    m_currentdeltaMove.y = Mathf.Min(m_currentdeltaMove.y, 0f);
                }
            }
            else if (m_deltaMove.y > 0)
            {
                m_currentdeltaMove.y += m_ctrlSensitiveStep + sensitiveInAir;
            }
            else if (m_deltaMove.y < 0)
            {
                m_currentdeltaMove.y -= m_ctrlSensitiveStep + sensitiveInAir;
            }

            m_currentdeltaMove.y = Mathf.Clamp(m_currentdeltaMove.y, -1, 1);

            // The smoothed stick becomes steering. Its y is read as drive input by the throttle
            // logic.
            m_vehicleParams.steering.x = m_currentdeltaMove.x;
            m_vehicleParams.steering.y = m_currentdeltaMove.y;
        }

        private bool CheckPointInTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
        {
            // P is inside (or on an edge of) triangle ABC when it lies on the same side of each
            // edge as the opposite corner.
            return SameSide(A, B, C, P) && SameSide(B, C, A, P) && SameSide(C, A, B, P);
        }

        private bool SameSide(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
        {
            Vector2 vectorAB = B - A;
            Vector2 vectorAC = C - A;
            Vector2 vectorAP = P - A;
             
            // The 2D vectors widen to z = 0, so each cross product points along z and its sign
            // says which side of AB the point is on. A dot of 0 or more means same side or on the
            // line.
            Vector3 vectorResult1 = Vector3.Cross(vectorAB, vectorAC);
            Vector3 vectorResult2 = Vector3.Cross(vectorAB, vectorAP);

            return Vector3.Dot(vectorResult1, vectorResult2) >= 0;
        }
        
        protected void SendInputToServer(InputHistory.Data inputData)
        {
            
        }

        private Vector2 ballDirectToDoorFlat = Vector2.zero;
        private Vector2 carBallFlatDir = Vector2.zero;
        private Vector3 GetForceAimBallScale()
        {
            // Aims at the ball so that hitting it pushes it toward the team's target door. The
            // ball is predicted one fixed step ahead from its velocity.
            Transform TargetDoorTrans = Services.Get<DoorManager>().GetTargetDoor(m_vehicleData.BulltVehicleObj.TeamType);
            var Ball = Services.Get<MainGameDataManager>().Ball;
            Vector3 ballPos = Ball.transform.position;
            ballPos += Ball.Rigibody.velocity * Time.fixedDeltaTime;

            Vector3 mySelfPos = m_vehicleData.getTransform().position;

            Vector3 BallDirectToDoor = TargetDoorTrans.position - ballPos;
            ballDirectToDoorFlat.x = BallDirectToDoor.x;
            ballDirectToDoorFlat.y = BallDirectToDoor.z;
            
            float selfCarHalfWidth = 0.3f;
            
            Vector3 ballDirectToSelfCar = (ballPos - mySelfPos).normalized;
            tmpV2.x = ballDirectToSelfCar.x;
            tmpV2.y = ballDirectToSelfCar.z;

            // Compares the ball-to-door direction with the car-to-ball direction and both of its
            // perpendiculars on the ground plane, and keeps the one with the smallest angle.
            float angle0 = Vector2.Angle(ballDirectToDoorFlat, tmpV2);

            tmpV2.x = ballDirectToSelfCar.z;
            tmpV2.y = -ballDirectToSelfCar.x;

            float angle1 = Vector2.Angle(ballDirectToDoorFlat, tmpV2);

            tmpV2.x = -ballDirectToSelfCar.z;
            tmpV2.y = ballDirectToSelfCar.x;

            float angle2 = Vector2.Angle(ballDirectToDoorFlat, tmpV2);

            float minAngle = angle0;
            if (angle1 < minAngle)
            {
                minAngle = angle1;
            }

            if (angle2 < minAngle)
            {
                minAngle = angle2;
            }

            Vector3 selfBallDir = (mySelfPos - ballPos).normalized;
            carBallFlatDir.x = selfBallDir.x;
            carBallFlatDir.y = selfBallDir.z;

            Vector3 ballShadowPos = ballPos;
            // If the car-to-ball line already points door-ward, the aim is the ball centre.
            if (minAngle == angle0)
            {
                return ballShadowPos;
            }
            else if (minAngle == angle1)
            {
                // Otherwise the aim shifts 0.3 units opposite the chosen perpendicular, so the car
                // meets the ball on the side away from the door direction.
                ballShadowPos.x += selfCarHalfWidth * (carBallFlatDir.y);
                ballShadowPos.z += selfCarHalfWidth * (-carBallFlatDir.x);
                return ballShadowPos;
            }
            else
            {
                ballShadowPos.x += selfCarHalfWidth * (-carBallFlatDir.y);
                ballShadowPos.z += selfCarHalfWidth * (carBallFlatDir.x);
                return ballShadowPos;
            }
        }
        private Vector3 tmpV = Vector3.zero;
        private Vector2 tmpV2 = Vector2.zero;
        public void Assist_Drive(Vector3 targetObjPos, float sensitiveValue, float maxSteerValue = 1f,
            bool showAngle = false)
        {

            // Steers toward a point on the ground plane. The result is written into steering.x and
            // clamped to ±maxSteerValue.
            Vector3 mySelfPos = m_vehicleData.getTransform().position;
            Vector3 myForwardDir = m_vehicleData.getTransform().forward;
            
            tmpV.x = targetObjPos.x - mySelfPos.x;
            tmpV.y = 0;
            tmpV.z = targetObjPos.z - mySelfPos.z;
            float fAngle = Vector3.Angle(tmpV, myForwardDir);
            //旋転角度を角度の録られるようにする
            Quaternion tmpQ = Quaternion.Euler(m_vehicleData.rigidBody.angularVelocity * Mathf.Rad2Deg * Time.fixedDeltaTime);
            // Subtracts the yaw the car will turn in one fixed step at its current angular
            // velocity, folded into 0..180, so a turn already in progress is not oversteered.
            float tmpyAngle = tmpQ.eulerAngles.y;

            if (tmpyAngle > 180)
            {
                tmpyAngle = 360 - tmpyAngle;
            }

            fAngle -= tmpyAngle;

            // Vector3.Angle is unsigned, so the cross product's y supplies the side. With forward
            // +z and the target at +x, y is -1, the angle stays positive and the car steers right.
            if (Vector3.Cross(tmpV, myForwardDir).y > 0)
            {
                fAngle = -fAngle;
            }

            // Full lock allows SteeringLowAngle at rest and SteeringHighAngle at NormalSpeed and
            // above, because Lerp clamps its t.
            float fCurrentSteeringMaxAngle = Mathf.Lerp(m_vehicleData.PhysicAttr.SteeringLowAngle, m_vehicleData.PhysicAttr.SteeringHighAngle, m_vehicleData.vehicleSimulate.GetCurrentSpeed() / m_vehicleData.PhysicAttr.NormalSpeed);
            float fSteeringFinal = fAngle / fCurrentSteeringMaxAngle;
            // Small errors are damped by sensitiveValue and large ones get full weight. For
            // example, a 10° error with SteeringLowAngle 30 and sensitivity 0.5 gives 0.5 + 0.5 ×
            // (10 / 30) ≈ 0.67. With a 20° max angle, that yields 10 / 20 × 0.67 ≈ 0.33.
            float fSensitive = Mathf.Lerp(sensitiveValue, 1, Mathf.Abs(fAngle / m_vehicleData.PhysicAttr.SteeringLowAngle));
            fSteeringFinal *= fSensitive;

            fSteeringFinal = Mathf.Clamp(fSteeringFinal, -maxSteerValue, maxSteerValue);
            m_vehicleParams.steering.x = fSteeringFinal;
        }
        
        void UpdateThrotteByDashController()
        {            
            float zerothreahold = 0.1f;
            if (m_vehicleParams.steering.y > zerothreahold)
            {
                m_vehicleParams.throttle = 1f;
            }
            else if (m_vehicleParams.steering.y < -zerothreahold)
            {
                m_vehicleParams.throttle = -1;
            }

            if (m_dashBtnPress)
            {
                m_vehicleParams.steering.x = 0;
            }
        }

        void UpdateTorottleBySimpleController()
        {
            // Reverse throttle is left as it is.
            if (m_vehicleParams.throttle < 0)
            {
                return;
            }
            
            if (Services.Get<PlayerManager>().GetLocalPlayer(false).JoyStickType != ri.Joystick.JoyStickType.SimpleControl)
            {
                return;
            }

            // The simple control layout always drives at full forward throttle. This runs after
            // the gas ramp and replaces its value.
            m_vehicleParams.throttle = 1;
        }

        void UpdateThrottleValue()
        {            
            // While boosting, the boost handler has already fixed throttle at 1.
            if (m_vehicleParams.isBoost)
            {
                return;
            }
            float throttle = 0;
            float percent = 0;
            if (m_moveStatus != 0)
            {
                m_lastGasPressedTime += Time.deltaTime;
            }
            else
            {
                m_lastGasPressedTime = 0;
            }
            if (Services.Get<MatchVariablesDataObject>().GasSensitiveTime >= 0.001)
            {
                percent = m_lastGasPressedTime/Services.Get<MatchVariablesDataObject>().GasSensitiveTime;
                percent = Mathf.Clamp(percent, 0, 1);
                // Ease-in curve 1 - cos(p·π/2). For example, with GasSensitiveTime 0.5 s and 0.25
                // s held, p = 0.5 and throttle is about 0.29, reaching 1 at 0.5 s.
                throttle = -1 * Mathf.Cos(percent * Mathf.PI / 2) + 1;
            }
            else
            {
                // A near-zero ramp time gives full throttle at once and avoids dividing by about
                // 0.
                throttle = 1;
            }
            if (m_moveStatus == 1)
            {
                m_vehicleParams.throttle = throttle;
            }
            else if (m_moveStatus == -1)
            {
                m_vehicleParams.throttle = -throttle;
            }
            else
            {
                m_vehicleParams.throttle = 0f;
            }
            
            // Engine sound plays only during live play or a tutorial.
            if (m_gameStep == GameStep.Playing || FtueStatus.ShouldStart())
            {
                UpdateGasSFX();
            }
        }

        private void UpdateGasSFX()
        {
            // Calculate volume
            float finalVolume = Mathf.Clamp(Mathf.Abs(m_vehicleData.vehicleSimulate.GetCurrentSpeed()) / m_vehicleData.PhysicAttr.NormalSpeed, 0f, SoundManager.Instance.GetBaseVolume() * 0.8f);

            // Detect if speed isn't 0
            if (finalVolume > 0.01f)
            {
                // Looping gas sound while moving. It stops once the volume falls to 0.01 or below.
                SoundManager.Instance.PlaySfx(SoundManager.SFX_DEFINE.SFX_GAS_2, false, true, 0f, finalVolume, 1f);
            }
            else
            {
                SoundManager.Instance.StopSfx(SoundManager.SFX_DEFINE.SFX_GAS_2);
            }
        }
    }
}
