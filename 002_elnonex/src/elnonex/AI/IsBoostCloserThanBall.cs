/*
 * Condition node that succeeds when the nearest boost is strictly closer to the vehicle than the
 * ball is; equal distances fail.
 */
using ELNONEX.AI.Core;

namespace ELNONEX.AI
{
    public class IsBoostCloserThanBall : Node
    {
        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if(vad == null)
            {
                return NodeResult.Failure;
            }

            return vad.DistToClosestBoost() < vad.DistanceToBall() ? NodeResult.Success : NodeResult.Failure;
        }
    }
}
