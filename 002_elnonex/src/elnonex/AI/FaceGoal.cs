/*
 * Behaviour-tree node that turns the vehicle toward the point in front of its own goal or the
 * opposing goal, chosen by the goal parameter. On the ground it succeeds once the signed yaw angle
 * is under 20 degrees and otherwise jumps; while airborne it steers fully left or right toward the
 * target. The distance override measures distance to the ball, not to the goal.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class FaceGoal : Node
    {
        bool m_ourGoal;
        float m_distanceOverride = -1f;

        public override bool SetParameter(string name, string value)
        {
            if(name == "goal")
            {
                if(value == "ours")
                {
                    m_ourGoal = true;
                    return true;
                }
                if(value == "theirs")
                {
                    m_ourGoal = false;
                    return true;
                }
            }
            if (name == "distanceOverride")
            {
                float.TryParse(value, out m_distanceOverride);
                return true;
            }
            // Reached for unknown names and for a goal value other than ours or theirs, which
            // leaves m_ourGoal unchanged.
            return false;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if(vad == null)
            {
                return NodeResult.Failure;
            }

            if(m_distanceOverride > 0 && vad.DistanceToBall() < m_distanceOverride)
            {
                return NodeResult.Success;
            }

            Vector3 frontOfGoalPos = vad.GetFrontOfGoal(m_ourGoal);
            float angle = GetAngleToTarget(vad, frontOfGoalPos);
            if (vad.isJumping())
            {
                float xDir = angle < 0 ? -1 : 1;
                vad.Vehicle.VehicleData.vehicleParams.steering = new Vector2(xDir, vad.Vehicle.VehicleData.vehicleParams.steering.y);
            }
            else
            {
                if (Mathf.Abs(angle) < 20f)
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

        float GetAngleToTarget(VehicleAIData vad, Vector3 position)
        {
            Vector3 targetDirection = new Vector3(position.x - vad.GetPosition().x, 0, position.z - vad.GetPosition().z);
            Vector3 currentFacing = vad.GetFacing();
            // Vector3.Angle gives an unsigned 0 to 180 degree angle on the flattened direction,
            // and the y of the cross product supplies the side: with a positive y the angle
            // becomes negative.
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
