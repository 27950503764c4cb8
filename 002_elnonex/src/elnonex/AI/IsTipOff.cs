/*
 * Condition node that maps VehicleAIData.IsTipOff to success or failure, and also fails when the
 * AI data is not vehicle data.
 */
using ELNONEX.AI.Core;

namespace ELNONEX.AI
{
    public class IsTipOff : Node
    {
        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            return vad.IsTipOff() ? NodeResult.Success : NodeResult.Failure;
        }
    }
}
