/*
 * Applies forces and impulses to a vehicle's Bullet rigid body, driven by the input flags and
 * analog steering held in VehicleSimulationData. UpdatePhysics is the per-step entry point. It
 * handles a requested jump first, then branches into air control, no action while tilted, braking,
 * or driving with sideways grip and down force. The ground flag is set only by the
 * Bullet_Vehicle_CollisionGround event, whose handler also re-arms the double jump and the
 * one-shot air flip. Tuning values are public fields read on every step, so changing them takes
 * effect on the next step.
 */
using UnityEngine;
using BulletSharp;

namespace ELNONEX
{
    public class VehicleBoxSimulate
    {
        VehicleSimulationData m_vehicleSimulate;
        ELNONEX.Event.GameEventListener m_eventListen;


        /// <summary>
        /// Horizontal speed of the body, with vertical velocity dropped. It is refreshed only while
        /// the driving branch runs.
        /// </summary>
        public float currentSpeed;
        /// <summary>
        /// Last computed drive force, kept between steps; it is the force before it is multiplied
        /// by deltaTime.
        /// </summary>
        public Vector3 engineForce;
        [Header("Jump")]
        public float jumpForce = 700f;
        public float doubleJumpForce = 850f;
        public float revertJumpForce = 50f;
        public float revertJumpTorque = 100f;
        [Header("AirMove")]
        public float airMoveForce = 5f;
        public float airMoveForwardForce = 5f;
        [Header("BicycleMove")]
        public float bicycleMoveUpForce = 120;
        public float bicycleMoveRightForce = 50;
        [Header("Brake")]
        public float brakeDecreaseValue = 5;
        [Header("Throttle")]
        public float power = 5f;
        [Header("Steering")]
        public float turnSpeed = 8f;
        public float carGrip = 70f;
        public float maxSpeedToTurn = 1;
        [Header("Boost")]
        public float boostForce = 100f;
        [Header("Others")]
        public float normalMaxSpeed = 7;
        public float boostMaxSpeed = 10;
        public float downForce = 5f;

        /// <summary>
        /// Registers for the ground-collision event. Until the first event arrives,
        /// physicState.isGround keeps whatever value the data object started with.
        /// </summary>
        public VehicleBoxSimulate(VehicleSimulationData vehicleSimulateData)
        {
            m_vehicleSimulate = vehicleSimulateData;
            m_eventListen = new ELNONEX.Event.GameEventListener();
            m_eventListen.ListenForEvent((int)EGameEvents.Bullet_Vehicle_CollisionGround, OnVehicleCollisionGround);
        }
        #region EventProcess
        /// <summary>
        /// The event payload is cast to bool. Touching ground clears isBicycle and isDoubleJump,
        /// which allows another double jump and another one-shot flip on the next airtime. Leaving
        /// the ground changes only isGround.
        /// </summary>
        private ELNONEX.Event.EventResult OnVehicleCollisionGround(object args)
        {
            bool isCollision = (bool)args;
            m_vehicleSimulate.physicState.isGround = isCollision;
            if (isCollision)
            {
                m_vehicleSimulate.physicState.isBicycle = false;
                m_vehicleSimulate.physicState.isDoubleJump = false;
            }
            return null;
        }
        #endregion
        /// <summary>
        /// Jump runs before the ground check, so an airborne or overturned vehicle can still jump
        /// or right itself. Each later branch returns early, so air control, braking and driving
        /// never combine in one step. A grounded vehicle tilted past the overturn limit gets no
        /// drive, brake or down force.
        /// </summary>
        public void UpdatePhysics()
        {
            if (m_vehicleSimulate.vehicleParams.isJump)
            {
                Jump();
            }

            if (!m_vehicleSimulate.physicState.isGround)
            {
                AirMove();
                return;
            }

            if (CheckIsOverturned())
            {
                return;
            }

            if (m_vehicleSimulate.vehicleParams.isBrake)
            {
                CalculateBrake();
                return;
            }
            CalculateEngineForceAndSteer();
            AddDownForce();
        }
        #region PublicInterface
        public WheelInfo GetWheelInfo(int index)
        {
            return null;
        }
        public void ResetPosition()
        {
        }
        #endregion


        /// <summary>
        /// Pushes along the body's negative up axis with an impulse that grows with total speed and
        /// is not scaled by deltaTime. With downForce 5 and speed 4, the impulse has magnitude 20
        /// each step.
        /// </summary>
        private void AddDownForce()
        {
            m_vehicleSimulate.rigidBody.AddImpulse(-m_vehicleSimulate.GetBodyUpVector() * downForce * m_vehicleSimulate.rigidBody.velocity.magnitude );
        }

        private void CalculateEngineForceAndSteer()
        {
            float massValue  =m_vehicleSimulate.rigidBody.mass;


            Vector3 trans_right = m_vehicleSimulate.getTransform().right;
            Vector3 velocity = m_vehicleSimulate.rigidBody.velocity;
            velocity.y = 0.0f;

            // The heading is flattened onto the horizontal plane and normalised, so pitching the
            // body does not weaken the drive force.
            Vector3 trans_forward = m_vehicleSimulate.getTransform().TransformDirection(m_vehicleSimulate.forward);
            trans_forward.y = 0.0f;
            trans_forward.Normalize();

            // Despite its name, this is the sideways velocity component, projected on the right
            // axis. The grip impulse below uses it to cancel lateral slide.
            float forwardV = Vector3.Dot(trans_right, velocity);
            this.currentSpeed = velocity.magnitude;

            // Mathf.Sign returns 1 for zero, so this is -1 only when moving backwards relative to
            // the heading; the check below then flips the steering input while reversing.
            float speedSign = Mathf.Sign(Vector3.Dot(velocity, trans_forward));

            // Multiplying by mass makes the velocity gained per step power * throttle * deltaTime
            // along the heading, whatever the body's mass.
            engineForce = trans_forward * (power * m_vehicleSimulate.vehicleParams.throttle) * m_vehicleSimulate.rigidBody.mass;

            float sterring = m_vehicleSimulate.vehicleParams.steering.x;
            if (speedSign < 0.1f)
            {
                sterring = -sterring;
            }
            Vector3 torque = m_vehicleSimulate.getTransform().up * turnSpeed * sterring * m_vehicleSimulate.rigidBody.mass;
            // Mathf.Lerp clamps its factor to 0..1, so grip is 100 when stopped and approaches
            // carGrip as speed * deltaTime nears 1. For example, speed 10 and deltaTime 0.02 give
            // a factor of 0.2 and grip 100 + (70 - 100) * 0.2 = 94.
            float gripValue = Mathf.Lerp(100.0f, carGrip, currentSpeed * BulletUtils.deltaTime);
            Vector3 impuse = trans_right * (-forwardV * massValue * gripValue);

            // Drive and boost impulses are added only below the current cap, so above it the
            // vehicle coasts but still turns and grips.
            float maxSpeed = m_vehicleSimulate.vehicleParams.isBoost ? boostMaxSpeed : normalMaxSpeed;
            if (currentSpeed < maxSpeed)
            {
                m_vehicleSimulate.rigidBody.AddImpulse(engineForce * BulletUtils.deltaTime);
                if (m_vehicleSimulate.vehicleParams.isBoost)
                {
                    m_vehicleSimulate.rigidBody.AddImpulse(m_vehicleSimulate.GetBodyForwardVector() * boostForce * BulletUtils.deltaTime);
                }
            }

            // Turning torque needs speed above maxSpeedToTurn. Below that speed the method returns
            // before the grip impulse; at exactly that speed, grip is applied without torque.
            if (currentSpeed > maxSpeedToTurn)
            {
                m_vehicleSimulate.rigidBody.AddTorque(torque * BulletUtils.deltaTime);
            }
            else if (currentSpeed < maxSpeedToTurn)
            {
                return;
            }
            // The sideways grip impulse uses the constant factor 0.016, so its strength per step
            // does not follow BulletUtils.deltaTime.
            m_vehicleSimulate.rigidBody.AddImpulse(impuse * 0.016f);
        }

        /// <summary>
        /// Lerps linear and angular velocity toward zero each step. With brakeDecreaseValue 5 and
        /// deltaTime 0.02 the factor is 0.1, keeping 90% of the velocity per step; a factor of 1 or
        /// more stops the body at once.
        /// </summary>
        private void CalculateBrake()
        {
            m_vehicleSimulate.rigidBody.velocity = Vector3.Lerp(m_vehicleSimulate.rigidBody.velocity, Vector3.zero, brakeDecreaseValue * BulletUtils.deltaTime);
            m_vehicleSimulate.rigidBody.angularVelocity = Vector3.Lerp(m_vehicleSimulate.rigidBody.angularVelocity, Vector3.zero, brakeDecreaseValue * BulletUtils.deltaTime);
        }

        private void AirMove()
        {
            // Before a double jump, steering x yaws the body about its up axis and steering y
            // pitches it about its right axis, with torque proportional to the input. Inputs below
            // 0.1 in magnitude are ignored.
            if (!m_vehicleSimulate.physicState.isDoubleJump)
            {
                if (m_vehicleSimulate.vehicleParams.steering.x != 0 && Mathf.Abs(m_vehicleSimulate.vehicleParams.steering.x) >= 0.1f)
                {
                    m_vehicleSimulate.rigidBody.AddTorqueImpulse(m_vehicleSimulate.GetBodyUpVector() * airMoveForce * m_vehicleSimulate.vehicleParams.steering.x);
                }

                if (m_vehicleSimulate.vehicleParams.steering.y != 0 && Mathf.Abs(m_vehicleSimulate.vehicleParams.steering.y) >= 0.1f)
                {
                    m_vehicleSimulate.rigidBody.AddTorqueImpulse(m_vehicleSimulate.GetBodyRightVector() * airMoveForwardForce * m_vehicleSimulate.vehicleParams.steering.y);
                }
            }
            else if (!m_vehicleSimulate.physicState.isBicycle)
            {
                // After a double jump this branch runs once per airtime. It keeps 40% of the
                // vertical velocity and applies fixed-size roll and pitch impulses whose direction
                // follows only the input sign. It then sets isBicycle, so further air input is
                // ignored until the ground event clears it.
                Vector3 velocityV = m_vehicleSimulate.rigidBody.velocity;
                velocityV.y *= 0.4f;
                m_vehicleSimulate.rigidBody.velocity = velocityV;
                if (m_vehicleSimulate.vehicleParams.steering.x != 0 && Mathf.Abs(m_vehicleSimulate.vehicleParams.steering.x) >= 0.1f)
                {
                    // The roll sign is opposite to steering x: positive input gives -1 and
                    // negative input gives +1.
                    var sipgnV = -1f;
                    if (m_vehicleSimulate.vehicleParams.steering.x < 0)
                    {
                        sipgnV = 1;
                    }
                    m_vehicleSimulate.rigidBody.AddTorqueImpulse(sipgnV * m_vehicleSimulate.getTransform().forward * bicycleMoveRightForce);
                }

                if (m_vehicleSimulate.vehicleParams.steering.y != 0 && Mathf.Abs(m_vehicleSimulate.vehicleParams.steering.y) >= 0.1f)
                {
                    var sipgnV = 1f;
                    if (m_vehicleSimulate.vehicleParams.steering.y < 0)
                    {
                        sipgnV = -1;
                    }
                    m_vehicleSimulate.rigidBody.AddTorqueImpulse(sipgnV * m_vehicleSimulate.getTransform().right * bicycleMoveUpForce);
                }
                m_vehicleSimulate.physicState.isBicycle = true;
            }
        }

        /// <summary>
        /// Upright means the body's up axis keeps a world-Y component of at least 0.8, which is a
        /// tilt under about 36.9 degrees (acos 0.8).
        /// </summary>
        private bool CheckIsOverturned()
        {
            return m_vehicleSimulate.GetBodyUpVector().y < 0.8f;
        }

        /// <summary>
        /// An overturned vehicle gets a reset instead of a jump: velocities are zeroed, the body is
        /// pushed along its negative up axis (roughly world up when upside down), and it is rolled
        /// about its forward axis. Otherwise a grounded vehicle jumps with jumpForce and an
        /// airborne one spends its single double jump with doubleJumpForce. Once isDoubleJump is
        /// set, further jump requests do nothing until landing.
        /// </summary>
        private void Jump()
        {
            if (CheckIsOverturned())
            {
                m_vehicleSimulate.rigidBody.velocity = Vector3.zero;
                m_vehicleSimulate.rigidBody.angularVelocity = Vector3.zero;
                m_vehicleSimulate.rigidBody.AddImpulse(-m_vehicleSimulate.GetBodyUpVector() * revertJumpForce);
                m_vehicleSimulate.rigidBody.AddTorqueImpulse(m_vehicleSimulate.GetBodyForwardVector() * revertJumpTorque);
                return;
            }
            if (m_vehicleSimulate.physicState.isDoubleJump)
            {
                return;
            }

            if (m_vehicleSimulate.physicState.isGround)
            {
                m_vehicleSimulate.rigidBody.AddImpulse(m_vehicleSimulate.GetBodyUpVector() * jumpForce);
            }
            else
            {
                m_vehicleSimulate.physicState.isDoubleJump = true;
                m_vehicleSimulate.rigidBody.AddImpulse(m_vehicleSimulate.GetBodyUpVector() * doubleJumpForce);
            }
        }
    }
}
