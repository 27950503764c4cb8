/*
 * Condition node that succeeds when the ball's position lies in the zone named by the zone
 * parameter.
 */
using ELNONEX.AI.Core;

namespace ELNONEX.AI
{
    public class IsBallInZone : Node
    {
        ZoneType m_zone;

        public override bool SetParameter(string name, string value)
        {
            if(name == "zone")
            {
                // Returns the parser's flag, so the caller learns whether the zone name was
                // recognised.
                return ZoneTypeParser.Parse(value, out m_zone);
            }

            return false;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            // Fails for an Invalid zone before any vehicle data is read.
            if(m_zone == ZoneType.Invalid)
            {
                return NodeResult.Failure;
            }

            VehicleAIData vad = data.Data as VehicleAIData;
            if(vad == null)
            {
                return NodeResult.Failure;
            }

            return vad.IsPointInZone(m_zone, vad.Ball.position) ? NodeResult.Success : NodeResult.Failure;
        }
    }
}
