/*
 * Action node that drives the vehicle into one of the two central zones, indices 3 and 4. On the
 * first update after a reset it picks one of them at random, plus a random ground point inside it,
 * then steers toward that fixed point each update. It succeeds as soon as the vehicle's flattened
 * position is inside either zone.
 */
using System;
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class MoveToCenter : Node
    {
        bool m_boost;

        bool m_foundTarget = false;
        Vector3 m_targetPos = new Vector3();

        public override bool SetParameter(string name, string value)
        {
            if(name == "boost")
            {
                if(bool.TryParse(value, out m_boost))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnReset()
        {
            base.OnReset();
            // Clearing the flag makes the next run pick a fresh target; otherwise the old point
            // would be reused.
            m_foundTarget = false;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            Bounds zone3 = vad.Zones[3];
            Bounds zone4 = vad.Zones[4];
            Vector3 pos = vad.GetPosition();
            pos.y = 0;

            if(zone3.Contains(pos) || zone4.Contains(pos))
            {
                return NodeResult.Success;
            }

            if(!m_foundTarget)
            {
                Bounds targetBounds;
                // The int overload yields 0 to 99, so 51 to 99 picks zone 4 (49 values) and 0 to
                // 50 picks zone 3 (51 values).
                if(UnityEngine.Random.Range(0, 100) > 50)
                {
                    targetBounds = zone4;
                }
                else
                {
                    targetBounds = zone3;
                }

                m_foundTarget = true;
                m_targetPos.x = UnityEngine.Random.Range(targetBounds.min.x, targetBounds.max.x);
                m_targetPos.y = 0;
                m_targetPos.z = UnityEngine.Random.Range(targetBounds.min.z, targetBounds.max.z);
            }

            vad.MoveTowards(m_targetPos, 1f, m_boost);

            return NodeResult.Running;
        }
    }
}
