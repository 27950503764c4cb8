/*
 * Action node that drives toward the ball's ground position until within the configured distance.
 * It succeeds then, or once the optional timeout from initialization passes.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class PersueBallWithin : Node
    {
        bool m_boost;
        float m_timeStart;
        float m_timeout;
        /// <summary>
        /// Defaults to zero, so with no distance parameter the node succeeds only when the ground
        /// positions coincide.
        /// </summary>
        float m_distance;

        public override bool SetParameter(string name, string value)
        {
            if (name == "boost")
            {
                if (bool.TryParse(value, out m_boost))
                {
                    return true;
                }
            }
            else if (name == "timeout")
            {
                if (float.TryParse(value, out m_timeout))
                {
                    return true;
                }
            }
            else if(name == "distance")
            {
                if(float.TryParse(value, out m_distance))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnReset()
        {
            m_timeStart = 0;
        }

        protected override void OnInitialize(AiData data)
        {
            m_timeStart = Time.time;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            // The timeout is checked first, so it can succeed even when the vehicle data is
            // missing.
            if (m_timeout > 0 && Time.time - m_timeStart > m_timeout)
            {
                return NodeResult.Success;
            }

            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }
            
            Vector3 ballPos = vad.Ball.position;
            ballPos.y = 0;
            Vector3 pos = vad.GetPosition();
            pos.y = 0;
            // Example: with distance 3, a ball 2.5 units away on the ground succeeds; at 3.5 the
            // vehicle moves toward it, boosting if enabled.
            if(Vector3.Distance(ballPos, pos) <= m_distance)
            {
                return NodeResult.Success;
            }

            vad.MoveTowards(ballPos, 1f, m_boost);

            return NodeResult.Running;
        }
    }
}
