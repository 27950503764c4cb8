using ELNONEX.AI.Core;

namespace ELNONEX.AI.Composites
{
    /// <summary>
    /// Runs its children in order over and over, whatever they return; it stays Running until
    /// the tree is halted.
    /// </summary>
    public class RepeatForever : CompositeNode
    {
        private int m_current;
        private bool m_nextRound;

        public RepeatForever( BehaviorTree tree )
            : base( tree )
        {
        }

        protected override void OnInitialize( AiData data )
        {
            m_current = 0;
            m_nextRound = false;
            Status = NodeResult.Running;
            m_tree.Start( CurrentChild(), OnChildDone );
        }

        private void OnChildDone( NodeResult result )
        {
            if( ++m_current == m_childern.Count )
            {
                // The next round starts on this node's next update, so a round whose children
                // all finish at once takes one tick instead of looping within it.
                m_current = 0;
                m_nextRound = true;
                return;
            }

            m_tree.Start( CurrentChild(), OnChildDone );
        }

        protected override NodeResult OnUpdate( AiData data )
        {
            if( m_nextRound )
            {
                m_nextRound = false;
                m_tree.Start( CurrentChild(), OnChildDone );
            }

            return Status;
        }

        public override Node CurrentChild()
        {
            return m_childern[m_current];
        }
    }
}
