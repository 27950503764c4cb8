/*
 * Base for nodes holding an ordered child list plus the tree they belong to. Update only reports
 * the stored Status, so subclasses must run their children and set it; Reset cascades to every
 * child in list order.
 */
using System.Collections.Generic;


namespace ELNONEX.AI.Core
{
    public abstract class CompositeNode : Node
    {
        protected List<Node> m_childern;
        protected BehaviorTree m_tree;

        public CompositeNode( BehaviorTree tree )
        {
            m_tree = tree;
            m_childern = new List<Node>();
        }

        public void AddChild( Node child )
        {
            m_childern.Add( child );
        }

        protected override NodeResult OnUpdate( AiData data )
        {
            return Status;
        }

        protected override void OnReset()
        {
            for( int i = 0; i < m_childern.Count; ++i )
            {
                m_childern[i].Reset();
            }
        }

        public abstract Node CurrentChild();
    }
}
