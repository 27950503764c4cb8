/*
 * Per-vehicle physics tuning: VehicleModelPhysics wraps an array of ModelBasePhysics rows, each
 * with a name and initialized values for driving, ball contact, jumping, boost and respawn.
 * Nothing here reads or checks these values. ToString reports only a few of them.
 */
namespace ELNONEX.RB.Data
{
    [System.Serializable]
    public class VehicleModelPhysics
    {
        public ModelBasePhysics[] datas;
    }
    
    [System.Serializable]
    public class ModelBasePhysics
    {
        //common variables
        public string name = string.Empty;

		public float forceDirection = 1.8f;
		public float flyRatio = 0.6f;
		public float driftFrontSlip = 0.7f;
		public float driftRearSlip = 0.3f;
		public float gasForce = 1.3f;
		/// <summary>
		/// Ground and air boost share the value 11, and their times further down are both 3.
		/// </summary>
		public float groundBoost = 11;
		public float airBoost = 11;
        public float shootAssistAngle = 60;
		public float shootAssistLerp = 0.4f;
        
		public float bicycleMoveForwardForce = 4;
        public float bicycleMoveRightForce = 3.5f;
        public float bicycleMoveRightTurnForce = 0.75f;
		public float crashMultiplier = 1.1f;

        //dynamic fot car only
        public float ballForceMaxValue1 = 4;
		public float flyRatioFactor1 = 0.8f;
		public float forceDirectionFactor1 = 0.6f;
        
        public float ballForceMaxValue2 = 6;
		public float flyRatioFactor2 = 0.8f;
		public float forceDirectionFactor2 = 1.0f;
        
		public float flyRatioFactor3 = 0.5f;
		public float forceDirectionFactor3 = 1.0f;

		public float collisionTopVelocityRatio = 1.0f;

		public float wheelHeavierValue = 0.8f;
		/// <summary>
		/// These names also appear in MatchVariablesDataObject, where the low-speed angle defaults
		/// to 40 instead of 70.
		/// </summary>
		public float lowSpeedAngle = 70;
		public float highSpeedAngle = 20;
		public float normalSpeed = 6;

        public float jumpForce = 3.5f;
        public float doubleJumpForce = 1.3f;
        public float resumeMomentumValue = 0.5f;
        public float respawnTime = 0.5f;
        public float airBoostTime = 3;
        public float groundBoostTime = 3;

        /// <summary>
        /// Covers only seven fields, one per line, and leaves out name. With defaults the first
        /// line is "forceDirection = 1.8" with spaces around the equals sign, and the rest have
        /// none, as in "flyRatio=0.6".
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "forceDirection = {0}\nflyRatio={1}\ndriftFrontSlip={2}\ndriftRearSlip={3}\ngasForce={4}\nshootAssistAngle={5}\nshootAssistLerp={6}",
                forceDirection,
                flyRatio,
                driftFrontSlip,
                driftRearSlip,
                gasForce,
                shootAssistAngle,
                shootAssistLerp
                );
        }

    }
}
