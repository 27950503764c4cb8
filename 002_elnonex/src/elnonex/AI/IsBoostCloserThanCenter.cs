/*
 * Condition node that succeeds when the nearest boost is closer than the nearer of the two central
 * zones, indices 3 and 4 of the zone list.
 */
using System;
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class IsBoostCloserThanCenter : Node
    {
        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            Vector3 pos = vad.GetPosition();
            pos.y = 0;

            Bounds bounds = vad.Zones[3];
            // ClosestPoint gives the nearest point of the box, not its centre, so the distance is
            // zero when the flattened position is inside that zone.
            Vector3 targetZone3Center = bounds.ClosestPoint(pos);
            float targetLeftDist = Vector3.Distance(targetZone3Center, pos);
            bounds = vad.Zones[4];
            Vector3 targetZone4Center = bounds.ClosestPoint(pos);
            float targetRightDist = Vector3.Distance(targetZone4Center, pos);

            return vad.DistToClosestBoost() < Math.Min(targetLeftDist, targetRightDist) ? NodeResult.Success : NodeResult.Failure;
        }
    }
}
