/*
 * Adapts a BoostNode to ITargetInfo: position comes from the node's transform, boost is the node's
 * BoostValue read fresh on each call, and team is always NONE.
 */
using ri.MainGame;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
    public class BoostTargetInfo : ITargetInfo
    {
        private BoostNode m_boostNode;

        public BoostTargetInfo(BoostNode node)
        {
            m_boostNode = node;
        }

        public float GetBoost()
        {
            return m_boostNode.BoostValue;
        }

        public Vector3 GetPosition()
        {
            return m_boostNode.transform.position;
        }

        public TeamType GetTeam()
        {
            return TeamType.NONE;
        }
    }
}
