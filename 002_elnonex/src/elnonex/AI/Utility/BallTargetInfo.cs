/*
 * Adapts a Ball to ITargetInfo so AI code can target it like other targets: position comes from
 * the ball's transform, boost is always 0 and team is NONE.
 */
using ri.MainGame;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
    public class BallTargetInfo : ITargetInfo
    {
        private Ball m_ball;

        public BallTargetInfo(Ball ball)
        {
            m_ball = ball;
        }

        public float GetBoost()
        {
            return 0;
        }

        public Vector3 GetPosition()
        {
            return m_ball.transform.position;
        }

        public TeamType GetTeam()
        {
            return TeamType.NONE;
        }
    }
}
