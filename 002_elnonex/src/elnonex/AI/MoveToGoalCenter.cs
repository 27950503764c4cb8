/*
 * Action node that drives the vehicle to the point in front of our goal or the opposing one, and
 * succeeds within 1 ground unit of it.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class MoveToGoalCenter : Node
    {
        bool m_boost;
        bool m_ourGoal;

        public override bool SetParameter(string name, string value)
        {
            if(name == "boost")
            {
                if (bool.TryParse(value, out m_boost))
                {
                    return true;
                }
            }
            else if (name == "goal")
            {
                if (value == "ours")
                {
                    m_ourGoal = true;
                    return true;
                }

                if (value == "theirs")
                {
                    m_ourGoal = false;
                    return true;
                }
            }

            // Also reached for an unparsable boost value or an unknown goal value.
            return false;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            Vector3 frontOfGoalPos = vad.GetFrontOfGoal(m_ourGoal);
            frontOfGoalPos.y = 0;
            Vector3 currentPos = vad.GetPosition();
            currentPos.y = 0;

            if (Vector3.Distance(currentPos, frontOfGoalPos) < 1f)
            {
                return NodeResult.Success;
            }

            // Measures in full 3D from a point 5 units ahead along the vehicle's forward axis to
            // the ball. Under 0.5 means the ball sits right on that line ahead, and the vehicle
            // then drives straight forward instead of turning toward the goal.
            float distanceToFacingBall = Vector3.Distance(vad.Vehicle.transform.position + vad.Vehicle.transform.forward * 5, vad.Ball.position);
            if(distanceToFacingBall < 0.5f)
            {
                vad.MoveForward(true, 1f);
            }
            else
            {
                vad.MoveTowards(frontOfGoalPos, 1f, m_boost);
            }
            
            return NodeResult.Running;
        }
    }
}
