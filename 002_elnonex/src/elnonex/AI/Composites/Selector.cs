using ELNONEX.AI.Core;

namespace ELNONEX.AI.Composites
{
    /// <summary>
    /// Tries its children in order until one succeeds. Succeeds with the first child that
    /// succeeds, fails when the last one fails.
    /// </summary>
    public class Selector : CompositeNode
    {
        private int m_current;

        public Selector( BehaviorTree tree )
            : base( tree )
        {
        }

        protected override void OnInitialize( AiData data )
        {
            m_current = 0;
            Status = NodeResult.Running;
            m_tree.Start( CurrentChild(), OnChildDone );
        }

        private void OnChildDone( NodeResult result )
        {
            if( result == NodeResult.Success )
            {
                Status = NodeResult.Success;
                return;
            }

            if( ++m_current == m_childern.Count )
            {
                Status = NodeResult.Failure;
                return;
            }

            m_tree.Start( CurrentChild(), OnChildDone );
        }

        public override Node CurrentChild()
        {
            return m_childern[m_current];
        }
    }
}
