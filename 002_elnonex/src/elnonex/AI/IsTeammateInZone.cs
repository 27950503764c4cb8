/*
 * Condition node that succeeds as soon as any member returned by GetTeamMembers stands in the
 * configured zone, and fails when none does or the list is empty.
 */
using System.Collections.Generic;
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class IsTeammateInZone : Node
    {
        ZoneType m_zone;

        public override bool SetParameter(string name, string value)
        {
            if(name == "zone")
            {
                return ZoneTypeParser.Parse(value, out m_zone);
            }

            return false;
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            // An Invalid zone fails before the team is examined.
            if(m_zone == ZoneType.Invalid)
            {
                return NodeResult.Failure;
            }

            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            List<BulletVehicle> teamamates = vad.GetTeamMembers();
            // Stops at the first match, so list order does not change the result.
            for(int i = 0; i < teamamates.Count; ++i)
            {
                Vector3 position = teamamates[i].GetPosition();
                if(vad.IsPointInZone(m_zone, position))
                {
                    return NodeResult.Success;
                }
            }

            return NodeResult.Failure;
        }
    }
}
