/*
 * Serializable set of vehicle tuning values covering driving, jumping, damping, air control, wheel
 * suspension, ball hits and shot assist, with the initializers as defaults. The Header attributes
 * only group fields under labels in Unity's Inspector and do not change the data.
 */
using System;
using UnityEngine;

namespace ELNONEX
{
    [Serializable]
    public class VehiclePhysicForceValue
    {
        /// <summary>
        /// Several fields share names and defaults with VehiclePhysicsSettings, such as gasForce,
        /// driftFrontSlip and shootAssistAngle. Nothing in this type links the two, so changing a
        /// default in one leaves the other unchanged.
        /// </summary>
        public float gasForce = 1.5f;
        public float groundBoostForce = 20.0f;
        public float airBoostForce = 20.0f;

        public float steeringValue = 0.5f;
        public float steeringLowAngle = 40f;
        public float steeringHighAngle = 20f;

        public float normalSpeed = 6.0f;
        public float sonicFlashSpeed = 10.0f;

        /// <summary>
        /// A Header applies to the field right after it and starts a section. The fields below it,
        /// up to the next Header, appear under this label.
        /// </summary>
        [Header("Physic")]
        public float GravityValue = 4f;
        public float TopForce = 0.1f;

        [Header("Jump")]
        public float jumpForce = 3.5f;
        public float jumpForceDecrease = 0.6f;
        public float jumpForceBoost = 1.3f;

        public float jumpForceTurnBack = 5.0f;
        public float doubleJumpForce = 1.3f;
        public float revertForce = 1.6f;
        public float revertTorque = 0.35f;
        public float revertSideForce = 1.3f;
        public float revertSideTorque = 0.1f;

        [Header("Damping")]
        public float LinearDamping = 0.02f;
        public float AngularDamping = 0.7f;

        public float JumpLinearDamping = 0.02f;
        public float JumpAngularDamping = 0.8f;

        public float BoostLinearDamping = 0.7f;
        public float BoostAngularDamping = 0.999f;

        [Header("AirMove")]
        public float airMoveRightTorque = 0.5f;
        public float airMoveForwardTorque = 0.5f;

        [Header("Bicycle")]
        public float bicycleMoveForwardTurnForce = 0.65f;
        public float bicycleMoveForwardForce = 7;
        public float bicycleMoveRightTurnForce = 0.51f;
        public float bicycleMoveRightForce = 6f;
        public float bicycleMoveRightAddForce = 50;

        [Header("Drift")]
        public float driftFrontSlip = 0.3f;
        public float driftRearSlip = 0.2f;

        [Header("Wheel")]
        public float suspensionStiffness = 150;
        public float suspensionDamping = 5;
        public float suspensionCompression = 6;
        public float rollInfluence = 0.8f;
        public float maxSuspensionTravelCm = 5;
        public float frictionSlip = 1000;
        public float maxSuspensionForce = 8000f;
        public float sideFriction = 0.5f;

        public float wheelHeavierValue = 0.5f;

        [Header("BallForce")]
        public float flyRatio = 0.4f;
        public float forceDirection = 1.7f;

        [Header("ShootAssist")]
        public float shootAssistAngle = 20f;
        public float shootAssistLerp = 0.6f;
    }


}
