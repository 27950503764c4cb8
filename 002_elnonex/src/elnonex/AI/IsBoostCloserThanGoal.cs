/*
 * Condition node that succeeds when the nearest boost is closer to the vehicle than the goal
 * volume selected by the goal parameter.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class IsBoostCloserThanGoal : Node
    {
        bool m_ourGoal = false;

        public override bool SetParameter(string name, string value)
        {
            if(name == "goal")
            {
                if(value == "ours")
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

            return false;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            Bounds bounds = vad.GetGoal(m_ourGoal);
            Vector3 pos = vad.GetPosition();
            // Height is zeroed first, so distance is measured from the vehicle's ground-level
            // point; if that point is inside the goal box the distance is zero and the node fails.
            pos.y = 0;
            Vector3 targetGoalPos = bounds.ClosestPoint(pos);
            float goalDist = Vector3.Distance(targetGoalPos, pos);

            return vad.DistToClosestBoost() < goalDist ? NodeResult.Success : NodeResult.Failure;
        }
    }
}
