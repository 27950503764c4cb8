/*
 * Holds match tuning values as public fields with defaults, grouped under category comments for
 * player, physics, camera, ball, boost, replay, assist driving, AI and latency. Nothing in this
 * class reads or validates them, so every value is its default until other code assigns it. Units
 * and valid ranges are not given here.
 */
using UnityEngine;
public class MatchVariablesDataObject
{
	// ----- Player -----
	public float MaxTorque = 10f;
	public float DecellarationTorque = 100f;
	public float MaxReverseSpeed = 1f;
	/// <summary>
	/// Three separate speed limits: 6 normally, 13 in the boost field and 1 in reverse.
	/// </summary>
	public float MaxSpeed = 6f;
	public float BoostMaxSpeed = 13f;
	public float MaxBrakeTorque = 30f;
	public float JumpForce = 2000f;
	/// <summary>
	/// The air jump value, 1700, is 300 less than the ground JumpForce of 2000, and there is no
	/// jump delay.
	/// </summary>
	public float AirJumpForce = 1700f;
	public float JumpDelay = 0f;
	public float AirRotateHorizontalSpeed = 17.5f;
	public float AirRotateVerticalSpeed = 20f;
	public float JoyStickNullZone = 0.25f;
	public float JoyStickSize = 1.8f;
	// ----- Physics -----
	public float BallMass = 7f;
	/// <summary>
	/// Car mass, 800, is far above ball mass, 7, and the ball has its own BallGravity of 3 beside
	/// the general Gravity of 6.
	/// </summary>
	public float CarMass = 800f;
	public float Gravity = 6f;
	public float SuspensionDistance = 0.4f;
	/// <summary>
	/// The spring, damper and target-position names follow the members of Unity's JointSpring: a
	/// spring of 100000 with a damper of 3500.
	/// </summary>
	public float SuspensionSpringSpring = 100000f;
	public float SuspensionSpringDamper = 3500f;
	public float SuspensionSpringTargetPosition = 0.1f;
	/// <summary>
	/// The five forward friction values follow the names of Unity's WheelFrictionCurve members, and
	/// the stiffness comes in two variants: 1000 normally and 0 with the handbrake.
	/// </summary>
	public float ForwardFrictionExtremumSlip = 0.4f;
	public float ForwardFrictionExtremumValue = 1f;
	public float ForwardFrictionAsymptoteSlip = 0.8f;
	public float ForwardFrictionAsymptoteValue = 1f;
	public float ForwardFrictionStiffnessHandbrake = 0f;
	public float ForwardFrictionStiffnessNormal = 1000f;
	/// <summary>
	/// Sideways friction has the same layout as forward friction, with an extremum value and
	/// asymptote value of 1.2 each, and stiffness is again 1000 normally and 0 with the handbrake.
	/// </summary>
	public float SidewaysFrictionExtremumSlip = 0.2f;
	public float SidewaysFrictionExtremumValue = 1.2f;
	public float SidewaysFrictionAsymptoteSlip = 0.5f;
	public float SidewaysFrictionAsymptoteValue = 1.2f;
	public float SidewaysFrictionStiffnessNormal = 1000f;
	public float SidewaysFrictionStiffnessHandbrake = 0f;
	// ----- Camera -----
	public float CameraFOV = 60f;
	public float CameraHeight = 0.4f;
	public float CameraAngle = 0f;
	public float CameraStiffness = 1f;
	// ----- Collider -----
	public float CarColliderSizeX = 2f;
	/// <summary>
	/// Collider size defaults to 2 by 2 by 1 along X, Y and Z, with no height offset.
	/// </summary>
	public float CarColliderSizeY = 2f;
	public float CarColliderSizeZ = 1f;
	public float CarColliderHeight = 0f;
	/// <summary>
	/// Of the three angular damping terms, only the linear one is non-zero, at 0.01.
	/// </summary>
	public float AngularDampingLinear = 0.01f;
	public float AngularDampingConstant = 0f;
	public float AngularDampingExpotential = 0f;
	// ----- Ball -----
	public float BallGravity = 3f;
	/// <summary>
	/// The ball's speed limit is 25, nearly twice BoostMaxSpeed, and its drag and angular drag are
	/// both 0.3.
	/// </summary>
	public float BallMaxSpeed = 25f;
	public float BallFriction = 0.2f;
	public float BallAngularDrag = 0.3f;
	public float BallDrag = 0.3f;
	public float BallBounciness = 0.8f;
	public float BallScale = 1f;
	/// <summary>
	/// The two mystery force parts, 4 on XZ and 3.5 on Y, go with the DisableMysteryForce flag
	/// further down, which defaults to false.
	/// </summary>
	public float MysteryForceXZ = 4f;
	public float MysteryForceY = 3.5f;
	// ----- Boost -----
	public float BoostForce = 20f;
	/// <summary>
	/// Infinite boost is off by default, alongside a total boost time of 3 seconds as the field
	/// name states.
	/// </summary>
	public bool BoostInfinite = false;
	public float BoostTotalTimeInSec = 3f;
	public float BoostTrailType = 7f;
	// ----- CameraPitch -----
	public float CameraHighBallPitch = -60f;
	/// <summary>
	/// Pitch goes from -60 for a high ball to 0 for a low ball.
	/// </summary>
	public float CameraLowBallPitch = 0f;
	// ----- FOV -----
	public float CameraHighSpeedDistance = 2f;
	/// <summary>
	/// Both ball FOV values are 70, so by default a high ball and a low ball give the same value.
	/// </summary>
	public float CameraHighBallFOV = 70f;
	public float CameraLowSpeedDistance = 1f;
	public float CameraLowBallFOV = 70f;
	// ----- North  -----
	public float CameraHighSpeedDrag = 0.5f;
	/// <summary>
	/// High-speed and low-speed values are identical by default: drag 0.5, Y 0.17 and FOV 10.
	/// </summary>
	public float CameraHighSpeedY = 0.17f;
	public float CameraHighSpeedFOV = 10f;
	public float CameraLowSpeedDrag = 0.5f;
	public float CameraLowSpeedY = 0.17f;
	public float CameraLowSpeedFOV = 10f;
	public float CameraLocalPositionY = -0.5f;
	public float CameraLocalRotationX = 13f;
	// ----- Normal -----
	public float CameraFOV_1 = 80f;
	/// <summary>
	/// The suffixes follow the category comments: _1 is Normal, _2 is Close and _3 is Far. Normal
	/// and Close share FOV 80 and distance 0.2, while Far uses 88 and 0.4.
	/// </summary>
	public float CameraStartingDistance_1 = 0.2f;
	public float CameraTargetHeight_1 = 1f;
	public float CameraYPoint_1 = 0f;
	public float CameraTargetXRevise = 14f;
	public float CameraXAngle_1 = 10f;
	// ----- Far -----
	public float CameraFOV_3 = 88f;
	public float CameraStartingDistance_3 = 0.4f;
	public float CameraTargetHeight_3 = 1f;
	public float CameraYPoint_3 = 0f;
	public float CameraXAngle_3 = 10f;
	// ----- Back -----
	public float CameraBackFOV = 80f;
	/// <summary>
	/// The back distance is the only negative camera distance, at -0.2.
	/// </summary>
	public float CameraBackDistance = -0.2f;
	public float CameraBackDot = 0f;
	// ----- Close -----
	public float CameraFOV_2 = 80f;
	public float CameraStartingDistance_2 = 0.2f;
	public float CameraTargetHeight_2 = 1f;
	public float CameraYPoint_2 = 0f;
	/// <summary>
	/// Of the three numbered camera sets, only Close has a rotation damping field, set to 6.
	/// </summary>
	public float CameraRotationDamping_2 = 6f;
	public float CameraXAngle_2 = 10f;
	// ----- Drift -----
	public float DriftFunATimer = 1.2f;
	// ----- Replay -----
	public float Replay_Distance = 0f;
	public float Replay_XAngle = 0f;
	/// <summary>
	/// Hit-before is 0.30 and hit-after 0.15 around a slow-motion value of 0.35, and all three
	/// Replay_Slow values are 1.
	/// </summary>
	public float Replay_HitBefore = 0.30f;
	public float Replay_HitAfter = 0.15f;
	public float Replay_HitSlowMotion = 0.35f;
	public float Replay_TargetHeight = 0.3f;
	public float Replay_Slow_1 = 1;
	public float Replay_Slow_2 = 1;
	public float Replay_Slow_3 = 1;
	// ----- Camera Shake -----
	public float CameraShakeHitBall = 0.020f;
	/// <summary>
	/// Camera shake values come in pairs of amount and time. Hitting the ball and hitting a car
	/// both use 0.020 for 0.06, and a car crash lasts longest at 2.
	/// </summary>
	public float CameraShakeHitBallTime = 0.06f;
	public float CameraShakeHitCar = 0.020f;
	public float CameraShakeHitCarTime = 0.06f;
	public float CameraShakeJump = 0.8f;
	public float CameraShakeJumpTime = 0.2f;
	public float CameraShakeCarCrash = 0.8f;
	public float CameraShakeCarCrashTime = 2f;
	public float CameraShakeLanding = 0.8f;
	public float CameraShakeLandingTime = 0.2f;
	public float CameraShakeScore = 1f;
	public float CameraShakeScoreTime = 0.8f;
	// -----Simulate Network Layer -----
	public float AmountScale = 2f;
	/// <summary>
	/// The simulated network group: AmountScale 2, TimeScale 1, TestValue 0 and UseBullet on.
	/// </summary>
	public float TimeScale = 1f;
	public float TestValue = 0f;
	public bool UseBullet = true;
	// ----- Android Match Flow -----
	public bool ReplaySwitch = true;
	/// <summary>
	/// The explosion radius, 1000, is much larger than its force of 15 and its Z offset of 6.
	/// </summary>
	public float ExplosionForce = 15;
	public float ExplosionRadius = 1000;
	public float ExplosionZOffset = 6;
	/// <summary>
	/// The same GroundBounce and WallBounce names appear per stadium in StadiumPhysicData; here
	/// both default to 0.8.
	/// </summary>
	public float StadiumGroundBounce = 0.8f;
	public float StadiumWallBounce = 0.8f;
	/// <summary>
	/// ModelBasePhysics has fields with the same names but defaults to 70 for the low-speed angle
	/// instead of 40, while the high-speed angle of 20 and normal speed of 6 match.
	/// </summary>
	public float HighSpeedAngle = 20;
	public float LowSpeedAngle = 40;
	public float NormalSpeed = 6;
	public float CarCrashForce = 4;
	public bool OpenAssistDrive = true;
	public bool ShowTriggerAngle = false;
	public bool ShowAssistDriveRange = false;
	/// <summary>
	/// Assist driving triggers at 60, with in-range sensitivity 0.5 against out-of-range 0.1, and
	/// the second range uses value 5, sensitivity 1 and maximum steering 3.
	/// </summary>
	public float CarAssistDriveTriggerAngle = 60f;
	public float CarAssistDriveOutRangeSensitive = 0.1f;
	public float CarAssistDriveInRangeSensitive = 0.5f;
	public float CarAssistDriveRangeValue = 0f;
	public float AssistDriveSecondRangeValue = 5f;
	public float AssistDriveSecondRangeSensitive = 1f;
	public float AssistDriveSecondRangeMaxSteering = 3f;
	public float AssistDriveMiddleIgnoreAngle = 8;
	public float CarShootAsisAngle = 20;
	public float CarShootAsistLerp = 0.6f;
	/// <summary>
	/// The drift slip defaults of 0.3 front and 0.2 rear differ from the 0.7 and 0.3 in
	/// ModelBasePhysics.
	/// </summary>
	public float DriftFrontSlip = 0.3f;
	public float DriftRearSlip = 0.2f;

	/// <summary>
	/// Bicycle forward and right forces of 7 and 6 are higher than the 4 and 3.5 defaults in
	/// ModelBasePhysics.
	/// </summary>
	public float BicycleMoveForwardForce = 7f;
	/// <summary>
	/// These two flags, both true by default, share their stems with the forceDirectionFactor and
	/// flyRatioFactor fields in ModelBasePhysics.
	/// </summary>
	public bool DisableDirectionFactor = true;
	public bool DisableFlyRatioFactor = true;
	public float BicycleMoveRightForce = 6f;
	public float PacketLossValue = 0f;
	/// <summary>
	/// The hit box defaults to 1.5 by 0.85 by 0.9 on X, Y and Z.
	/// </summary>
	public float HitBoxX = 1.5f;
	public float HitBoxY = 0.85f;
	public float HitBoxZ = 0.9f;
	public bool AssistDriveSharpTurnEnable = false;
	public bool DisableMysteryForce = false;
	public float DPadSentiveTime = 0f;
	public float GasSensitiveTime = 0f;
	// -----Ai Settings----
	public int Teammate_AI0 = 1;
	public int Teammate_SKill0 = 1;
	public int OpponentA_AI0 = 1;
	public int OpponentA_SKill0= 1;
	public int OpponentB_AI0 = 1;
	public int OpponentB_SKill0 = 1;
	// ----
	public int Teammate_AI1 = 5;
	public int Teammate_SKill1 = 5;
	public int OpponentA_AI1 = 5;
	public int OpponentA_SKill1 = 5;
	public int OpponentB_AI1 = 5;
	public int OpponentB_SKill1 = 5;
	// ----
	public int Teammate_AI2 = 10;
	public int Teammate_SKill2 = 10;
	public int OpponentA_AI2 = 10;
	public int OpponentA_SKill2 = 10;
	public int OpponentB_AI2 = 10;
	public int OpponentB_SKill2 = 10;
	//PC control settings
	public float ControlSensitivity = 100.0f;
	public float BicycleJumpInterval = 0.5f;
	//Laterncy Settings
	public float LatencyMinTime = 30f;
	/// <summary>
	/// The simulated latency range runs from 30 to 100, and OpenSimulateLatency is off by default.
	/// </summary>
	public float LatencyMaxTime = 100f;
	public bool OpenSimulateLatency = false;
}
