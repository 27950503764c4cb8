/*
 * Action node that drives the vehicle to the front point of the configured zone, optionally
 * boosting. It succeeds once the flattened positions are within 1 unit, or once the optional
 * timeout, counted from initialization, has passed. Otherwise it moves toward the point and keeps
 * running.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class MoveToFrontOfZone : Node
    {
        bool m_boost;

        protected ZoneType m_zone;

        float m_timeStart;
        /// <summary>
        /// Zero or negative disables the timeout.
        /// </summary>
        float m_timeout;

        public override bool SetParameter(string name, string value)
        {
            if (name == "zone")
            {
                return ZoneTypeParser.Parse(value, out m_zone);
            }
            else if (name == "boost")
            {
                if (bool.TryParse(value, out m_boost))
                {
                    return true;
                }
            }
            else if(name == "timeout")
            {
                if(float.TryParse(value, out m_timeout))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnReset()
        {
            base.OnReset();
        }

        protected override void OnInitialize(AiData data)
        {
            m_timeStart = Time.time;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            // Example: started at time 4 with timeout 2, the node succeeds on the first update
            // after time 6 even if the point was not reached.
            if(m_timeout > 0 && Time.time - m_timeStart > m_timeout)
            {
                return NodeResult.Success;
            }

            Vector3 frontOfZonePos = vad.GetFrontOfZone(m_zone);
            // Heights are dropped from both points, so only ground distance counts.
            frontOfZonePos.y = 0;
            Vector3 currentPos = vad.GetPosition();
            currentPos.y = 0;

            if(Vector3.Distance(currentPos, frontOfZonePos) < 1f)
            {
                return NodeResult.Success;
            }

            vad.MoveTowards(frontOfZonePos, 1f, m_boost);

            return NodeResult.Running;
        }
    }
}
