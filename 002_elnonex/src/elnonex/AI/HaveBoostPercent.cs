/*
 * Condition node that succeeds when the vehicle's boost divided by 100 is at least the configured
 * percent, and fails otherwise.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class HaveBoostPercent : Node
    {
        /// <summary>
        /// Expressed as a fraction of 100, so the default of 1 needs a BoostValue of at least 100.
        /// </summary>
        float m_percent = 1f;

        public override bool SetParameter(string name, string value)
        {
            if(name == "percent")
            {
                float porentialPercent;
                // An unparsable value returns false and keeps the previous percent.
                if(float.TryParse(value, out porentialPercent) == false)
                {
                    return false;
                }

                m_percent = porentialPercent;
                return true;
            }

            return false;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if(vad == null)
            {
                return NodeResult.Failure;
            }

            return (vad.Vehicle.BoostValue / 100) >= m_percent ? NodeResult.Success : NodeResult.Failure;
        }
    }
}
