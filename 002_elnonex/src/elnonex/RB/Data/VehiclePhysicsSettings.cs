/*
 * Serializable tuning records for vehicle physics, each keyed by an integer id, plus a root type
 * that wraps them in an array. The initializers give the values used when nothing overwrites them.
 */
using System;

namespace ELNONEX.RB.Data
{
	[Serializable]
	public class VehiclePhysicsSettingsRoot
	{
		/// <summary>
		/// Public field names double as the serialized keys, so renaming any of them loses the data
		/// stored under the old name.
		/// </summary>
		public VehiclePhysicsSettings[] datas;
	}

	[Serializable]
	public class VehiclePhysicsSettings
	{
		public int id;

		public float forceDirection       = 1.7f;
		public float flyRatio             = 0.4f;
		public float driftFrontSlip       = 0.3f;
		public float driftRearSlip        = 0.2f;
		public float gasForce             = 1.5f;
		public float groundBoost          = 20.0f;
		public float airBoost          = 20.0f;
		public float shootAssistAngle     = 20f;
		public float shootAssistLerp      = 0.6f;

		public float bicycleMoveForwardForce = 7;
		public float bicycleMoveRightForce = 6f;

		public float crashMultiplier      = 1.0f;

		public float ballForceMaxValue1   = 5.5f;
		public float flyRatioFactor1      = 0.5f;
		public float forceDirectionFactor1 = 0.7f;

		public float ballForceMaxValue2   = 8.5f;
		public float flyRatioFactor2      = 1.4f;
		public float forceDirectionFactor2 = 1.2f;

		public float flyRatioFactor3      = 1.8f;
		public float forceDirectionFactor3 = 1.2f;

		public float collisionTopVelocityRatio = 1.0f;
		public float wheelHeavierValue          = 0.5f;

		public float lowSpeedAngle = 40f;
		public float highSpeedAngle = 20f;

		/// <summary>
		/// Only seven of the fields appear in this output; the boost, ball-force, bicycle, crash
		/// and angle values are left out.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("forceDirection = {0}\nflyRatio={1}\ndriftFrontSlip={2}\ndriftRearSlip={3}\ngasForce={4}\nshootAssistAngle={5}\nshootAssistLerp={6}", forceDirection, flyRatio, driftFrontSlip, driftRearSlip, gasForce, shootAssistAngle, shootAssistLerp);
		}
	}

}
