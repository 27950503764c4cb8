/*
 * Action node that chases the ball until this vehicle hits it or a timeout passes. Initialization
 * records the start time and vehicle id and subscribes to the hit-ball event; the handler sets a
 * flag when the event's vehicle matches, and the next update returns success. Until then each
 * update follows the same chase steps as PersueBall, with the jump under the ball always on and an
 * option to hold still while the ball is above height 5. Reset destroys the listener and clears
 * the flag and start time.
 */
using System;
using ELNONEX.AI.Core;
using ELNONEX.Event;
using UnityEngine;

namespace ELNONEX.AI
{
    public class PersueBallTillHit : Node
    {
        const float HalfMaxBallShootingAngle = 10.0f;

        GameEventListener m_eventListener = null;

        System.Guid m_vehicleId;
        /// <summary>
        /// Written by the event handler and read by the next update; it stays set until reset, so
        /// later updates keep succeeding.
        /// </summary>
        bool m_hitBallLastFrame;
        bool m_boost;
        bool m_blockByBallHeight;
        /// <summary>
        /// Zero or negative disables the timeout.
        /// </summary>
        float m_timeout;
        float m_timeStart;

        public override bool SetParameter(string name, string value)
        {
            if (name == "boost")
            {
                if (bool.TryParse(value, out m_boost))
                {
                    return true;
                }
            }
            else if(name == "timeout")
            {
                if (float.TryParse(value, out m_timeout))
                {
                    return true;
                }
            }
            else if (name == "blockByBallHeight")
            {
                if (bool.TryParse(value, out m_blockByBallHeight))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnReset()
        {
            if(m_eventListener != null)
            {
                m_eventListener.Destroy();
            }

            m_eventListener = null;
            m_hitBallLastFrame = false;
            m_timeStart = 0;
        }

        protected override void OnInitialize(AiData data)
        {
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return;
            }

            m_timeStart = Time.time;
            m_vehicleId = vad.Vehicle.GetUniqueID();

            m_eventListener = new GameEventListener();
            m_eventListener.ListenForEvent(EGameEvents.MainGame_OnHitBall, OnBallHit);
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            // Checked before the vehicle data, so a hit is reported even when the data is not
            // vehicle data.
            if (m_hitBallLastFrame)
            {
                return NodeResult.Success;
            }

            // Example: a start at 10 with timeout 5 gives success on the first update after time
            // 15.
            if(m_timeout > 0 && Time.time - m_timeStart > m_timeout)
            {
                return NodeResult.Success;
            }

            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return NodeResult.Failure;
            }

            float lastCollTime = vad.Vehicle.SecsSinceLastVehicleCollision();
            if (lastCollTime >= 0 && lastCollTime < 0.1f && !vad.isJumping())
            {
                vad.Jump();
            }

            Vector3 pos = vad.GetPosition();
            pos.y = 0;
            Vector3 ballPos = vad.Ball.position;

            // Dont move if ball is high.
            if (ballPos.y > 5 && m_blockByBallHeight)
            {
                return NodeResult.Running;
            }

            // Height is read above for the block check and only then flattened, so every distance
            // below is a ground distance.
            ballPos.y = 0;


            float dist = Vector3.Distance(pos, ballPos);

            Vector3 forwardsPos = pos + (vad.GetFacing() * 1.0f);
            float forwardDist = Vector3.Distance(forwardsPos, ballPos);

            if (!vad.isJumping() && forwardDist < 3.0 && vad.SideJumpTowardsBall(forwardsPos, HalfMaxBallShootingAngle))
            {
                return NodeResult.Running;
            }

            // Unlike PersueBall, this jump has no parameter to turn it off.
            if (!vad.isJumping() && Vector3.Distance(pos, ballPos) < 2f && vad.IsBallAbovePlayer())
            {
                vad.Jump();
            }

            // A ground distance of 2.5 gives factor 0.4, 4 gives 0.6, and 8 gives 1 with boost
            // when the boost parameter is set.
            if (dist <= 3.0f)
            {
                vad.MoveTowards(ballPos, 0.4f, false);
            }
            else if (dist < 5.0f)
            {
                vad.MoveTowards(ballPos, 0.6f, false);
            }
            else
            {
                vad.MoveTowards(ballPos, 1f, m_boost);
            }

            return NodeResult.Running;
        }

        EventResult OnBallHit(object data)
        {
            if(data != null)
            {
                // The payload is cast to BulletVehicle, so a payload of another type throws.
                BulletVehicle vehicle = (BulletVehicle)data;
                if(vehicle != null && m_vehicleId == vehicle.GetUniqueID())
                {
                    m_hitBallLastFrame = true;
                }
            }

            return null;
        }
    }
}
