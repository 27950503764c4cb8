/*
 * Action node that moves the vehicle to a point beside the ball, offset 3 units in x toward the
 * vehicle's side, and succeeds within 1 ground unit of it.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class PositionSelfToHitFromSide : Node
    {
        ZoneType m_zone;
        ZoneType m_targetZone;

        public override bool SetParameter(string name, string value)
        {
            // Only the timeout name is accepted, and its value is not parsed.
            if (name == "timeout")
            {
                return true;
            }
            return false;
        }

        protected override void OnReset()
        {
        }

        protected override void OnInitialize(AiData data)
        {
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            Vector3 ballPos = vad.Ball.position;
            ballPos.y = 0;
            Vector3 pos = vad.GetPosition();
            pos.y = 0;

            Vector3 targetPos = ballPos;
            // Example: vehicle x 5 and ball x 2 give target x 5; vehicle x 0 gives target x -1.
            if (pos.x > ballPos.x)
            {
                targetPos.x += 3;
            }
            else
            {
                targetPos.x -= 3;
            }

            float distToBallZ = Mathf.Abs(ballPos.z - pos.z);
            // The target shifts 3 units in z only when the vehicle is more than 3 units away in z.
            // It shifts +3 when the ball is off the z = 0 line and the vehicle has the larger z,
            // otherwise -3.
            if(distToBallZ > 3)
            {
                if( (ballPos.z < 0 && pos.z > ballPos.z)
                  ||(ballPos.z > 0 && pos.z > ballPos.z))
                {
                    targetPos.z += 3;
                }
                else
                {
                    targetPos.z -= 3;
                }
            }


            if (Vector3.Distance(pos, targetPos) <= 1f)
            {
                return NodeResult.Success;
            }

            vad.MoveTowards(targetPos, 1f, false);


            return NodeResult.Running;
        }
    }
}
