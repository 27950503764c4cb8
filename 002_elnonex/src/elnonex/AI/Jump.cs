/*
 * Action node that triggers a jump, at once when the delay is zero or negative and otherwise
 * through a delayed jump request. It reports success in the same update without waiting for the
 * jump.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class Jump : Node
    {
        float m_delay;
        public override bool SetParameter(string name, string value)
        {
            if(name == "delay")
            {
                // A bad value returns false; TryParse leaves the delay at zero, giving an
                // immediate jump.
                if(!float.TryParse(value, out m_delay))
                {
                    return false;
                }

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

            if(m_delay <= 0)
            {
                vad.Jump(); 
            }
            else
            {
                vad.DoDelayedJump(m_delay);
            }

            return NodeResult.Success;
        }
    }
}
