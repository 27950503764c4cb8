using ELNONEX.AI.Core;

namespace ELNONEX.AI.Composites
{
    /// <summary>
    /// Runs its children in order while they succeed. Fails on the first child that fails,
    /// succeeds when the last one succeeds.
    /// </summary>
    public class Sequence : CompositeNode
    {
        private int m_current;

        public Sequence( BehaviorTree tree )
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
            if( result == NodeResult.Failure )
            {
                Status = NodeResult.Failure;
                return;
            }

            if( ++m_current == m_childern.Count )
            {
                Status = NodeResult.Success;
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
