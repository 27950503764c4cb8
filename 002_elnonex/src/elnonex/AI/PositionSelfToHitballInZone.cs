/*
 * Action node that places the vehicle on the far side of the ball from a target zone's centre.
 * Initialization resolves the configured zone to a physical zone and draws a shot offset with a
 * random sign. Each update computes a point 2 units past the ball, away from the zone centre. If
 * the vehicle is nearer the ball than that point, it detours 3 units sideways; the point then
 * shifts sideways by the offset, and the node succeeds within 2 units of it.
 */
using System;
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
    public class PositionSelfToHitballInZone : Node
    {
        ZoneType m_zone;
        ZoneType m_targetZone;
        float m_offset;

        public override bool SetParameter(string name, string value)
        {
            if(name == "zone")
            {
                return ZoneTypeParser.Parse(value, out m_zone);
            }
            else if(name == "timeout")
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
            VehicleAIData vad = data.Data as VehicleAIData;
            if (vad == null)
            {
                return;
            }

            // m_targetZone indexes the Zones list during updates; an Invalid result makes every
            // update fail.
            m_targetZone = vad.GetPhysicalZone(m_zone);
            m_offset = vad.ShotAccuracy.GetNextShotOffset();

            // Draws 51 to 99 of the 0 to 99 range flip the sign, so the offset is negated slightly
            // less than half the time.
            if ( UnityEngine.Random.Range(0, 100) > 50)
            {
                m_offset *= -1;
            }
        }

        protected override NodeResult OnUpdate(AiData data)
        {
            if(m_targetZone == ZoneType.Invalid)
            {
                return NodeResult.Failure;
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

            Bounds zoneBounds = vad.Zones[(int)m_targetZone];
            Vector3 zoneCenter = zoneBounds.center;
            zoneCenter.y = 0;

            Vector3 to = ballPos;
            zoneCenter.y = 0;
            Vector3 normalizedDifference1 = zoneCenter - ballPos;
            normalizedDifference1.y = 0;
            normalizedDifference1.Normalize();
            // Example: ball at (0,0,0) and zone centre at (0,0,10) give direction (0,0,1) and a
            // point at (0,0,-2).
            to = ballPos + -normalizedDifference1 * 2; // 2 over from the ball.

            float pointedToBallDist = Vector3.Distance(pos, ballPos);
            float pointedToTargetPos = Vector3.Distance(pos, to);
            // A vehicle nearer the ball than the point behind it is routed to whichever of two
            // points, 3 units to either side, is closer to it.
            if(pointedToBallDist < pointedToTargetPos)
            {
                // We are infront of the ball.
                // Work out whether we should be going left or right.
                Vector3 ourSide = Vector3.Cross(Vector3.up, normalizedDifference1).normalized;
                Vector3 cross2 = to + ourSide * 3;
                Vector3 cross3 = to + (-ourSide) * 3;

                // Work out which point nearest the player.
                if(Vector3.Distance(cross2, pos) < Vector3.Distance(cross3, pos))
                {
                    to = cross2;
                }
                else
                {
                    to = cross3;
                }
            }

            Vector3 from = to;
            // The same perpendicular carries the shot offset, so the final point slides sideways
            // by m_offset along that axis.
            Vector3 normalOffset = Vector3.Cross(Vector3.up, normalizedDifference1).normalized;
            to = to + normalOffset * m_offset;

            // Draws the offset segment in the editor view, lifted 2 units to stay visible above
            // the ground.
            Debug.DrawLine(to + new Vector3(0,2,0), from + new Vector3(0,2,0), Color.blue); 

            // A 2-unit arrival radius, looser than the 1 unit used by the other move nodes here.
            if (Vector3.Distance(pos, to) <= 2f)
            {
                return NodeResult.Success;
            }

            vad.MoveTowards(to, 1f, false);


            return NodeResult.Running;
        }
    }
}
