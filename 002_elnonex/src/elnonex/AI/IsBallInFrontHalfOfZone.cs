/*
 * Condition node that succeeds when the ball sits nearer the front than the back of the zone it is
 * currently in, comparing only z coordinates.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class IsBallInFrontHalfOfZone : Node
    {
        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            float ballZPos = vad.Ball.transform.position.z;
            ZoneType currentZone = vad.GetBallsCurrentZone();

            Vector3 zoneBackPosition = vad.GetBackOfZone(currentZone);
            Vector3 zoneFrontPosition = vad.GetFrontOfZone(currentZone);

            float ballZoneBackDist = zoneBackPosition.z - ballZPos;
            float ballZoneFrontDist = zoneFrontPosition.z - ballZPos;

            // Example: back at z 0, front at z 10 and ball at z 7 give distances 7 and 3, so
            // success; a tie fails.
            return Mathf.Abs(ballZoneFrontDist) < Mathf.Abs(ballZoneBackDist) ? NodeResult.Success : NodeResult.Failure;
        }
    }
}
