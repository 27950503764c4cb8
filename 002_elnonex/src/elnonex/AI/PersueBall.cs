/*
 * Action node that chases the ball on the ground plane and keeps running until its optional
 * timeout elapses. Each update it may jump after a very recent vehicle collision, may side-jump
 * when the ball is close in front, and may jump under a ball above the vehicle when jumping is
 * enabled. It then moves toward the ball with a factor that grows with distance, boosting only
 * when far.
 */
using ELNONEX.AI.Core;
using ELNONEX.Event;
using UnityEngine;

namespace ELNONEX.AI
{
    public class PersueBall : Node
    {
        bool m_isBoost;
        bool m_isJump;
        float m_timeStart;
        float m_timeout;

        /// <summary>
        /// Passed to SideJumpTowardsBall together with a point one unit ahead of the vehicle.
        /// </summary>
        const float HALF_MAX_BALL_SHOOTING_ANGLE = 10f;

        public override bool SetParameter(string name, string value)
        {
            if (name == "boost")
            {
                if (bool.TryParse(value, out m_isBoost))
                {
                    return true;
                }
            }
            else if(name == "jump")
            {
                if (bool.TryParse(value, out m_isJump))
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

            if (m_timeout > 0 && Time.time - m_timeStart > m_timeout)
            {
                return NodeResult.Success;
            }

            float lastCollTime = vad.Vehicle.SecsSinceLastVehicleCollision();
            // A non-negative time under 0.1 counts as a collision just now; negative values fail
            // the first test.
            if(lastCollTime >= 0 && lastCollTime < 0.1f && !vad.isJumping())
            {
                vad.Jump();
            }

            Vector3 pos = vad.GetPosition();
            pos.y = 0;
            Vector3 ballPos = vad.Ball.position;
            ballPos.y = 0;
            float dist = Vector3.Distance( pos, ballPos);

            Vector3 forwardsPos = pos + (vad.GetFacing() * 1.0f);
            float forwardDist = Vector3.Distance(forwardsPos, ballPos);

            // When the side jump is taken the update ends here, so no move command is issued this
            // frame.
            if (!vad.isJumping() && forwardDist < 3.0 && vad.SideJumpTowardsBall(forwardsPos, HALF_MAX_BALL_SHOOTING_ANGLE))
            {
                return NodeResult.Running;
            }

            if (m_isJump && !vad.isJumping() && Vector3.Distance(pos, ballPos) < 2f && vad.IsBallAbovePlayer())
            {
                vad.Jump();
            }

            // Example: a ground distance of 2 gives factor 0.4, 4 gives 0.6, and 6 gives 1, with
            // boost only if enabled.
            if (dist <= 3.0f)
            {
                vad.MoveTowards(ballPos, 0.4f, false);
            }
            else if(dist < 5.0f)
            {
                vad.MoveTowards(ballPos, 0.6f, false);
            }
            else
            {
                vad.MoveTowards(ballPos, 1f, m_isBoost);
            }

            return NodeResult.Running;
        }
    }
}
