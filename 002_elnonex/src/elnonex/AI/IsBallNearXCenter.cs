/*
 * Condition node that succeeds when the ball's x coordinate is within the configured distance of
 * zero.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class IsBallNearXCenter : Node
    {
        /// <summary>
        /// Defaults to zero, so without a distance parameter the strict comparison never succeeds.
        /// </summary>
        float m_distance;

        public override bool SetParameter(string name, string value)
        {
            if (name == "distance")
            {
                if(float.TryParse(value, out m_distance))
                {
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

            // Example: distance 4 and ball x of -3 give 3 < 4, so success.
            return Mathf.Abs(vad.Ball.transform.position.x) < m_distance ? NodeResult.Success : NodeResult.Failure;
        }
    }
}
