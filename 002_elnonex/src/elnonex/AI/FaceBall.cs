/*
 * Behaviour-tree node that turns the vehicle toward the ball's ground position. Each update it
 * measures a signed yaw angle to the ball. On the ground it succeeds once that angle is under 20
 * degrees and otherwise jumps; while airborne it sets full left or right steering so the turn
 * happens in the air. An optional distance override ends the node early with success when the ball
 * is already close.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class FaceBall : Node
    {
        Vector3 m_targetFacingPosition;

        /// <summary>
        /// A negative default disables the early exit; a failed parse leaves zero, which also
        /// disables it.
        /// </summary>
        float m_distanceOverride = -1f;

        public override bool SetParameter(string name, string value)
        {
            if (name == "distanceOverride")
            {
                float.TryParse(value, out m_distanceOverride);
            }
            return true;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            m_targetFacingPosition = vad.Ball.transform.position;
            m_targetFacingPosition.y = 0;
            if (m_distanceOverride > 0 && vad.DistanceToBall() < m_distanceOverride)
            {
                return NodeResult.Success;
            }


            // Degrees, signed by the cross product in GetAngleToTarget.
            float angle = GetAngleToTarget(vad);

            if(vad.isJumping())
            {
                float xDir = angle < 0 ? -1 : 1;
                // Only the x steering component is replaced and y is carried over; a negative
                // angle gives -1, zero or positive gives +1.
                vad.Vehicle.VehicleData.vehicleParams.steering = new Vector2(xDir, vad.Vehicle.VehicleData.vehicleParams.steering.y);
            }
            else
            {
                if(Mathf.Abs(angle) < 20f)
                {
                    return NodeResult.Success;
                }
                else
                {
                    vad.JumpNormal();
                }
            }


            return NodeResult.Running;
        }

        float GetAngleToTarget(VehicleAIData vad)
        {
            Vector3 targetDirection = new Vector3(m_targetFacingPosition.x - vad.GetPosition().x, 0, m_targetFacingPosition.z - vad.GetPosition().z);
            Vector3 currentFacing = vad.GetFacing();
            float angle = Vector3.Angle(targetDirection, currentFacing);
            var cross = Vector3.Cross(targetDirection, currentFacing);

            if (cross.y > 0)
            {
                angle = -angle;
            }

            return angle;
        }
    }
}
