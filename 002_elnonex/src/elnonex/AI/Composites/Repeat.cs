using ELNONEX.AI.Core;

namespace ELNONEX.AI.Composites
{
    /// <summary>
    /// Runs its children in order, "count" times over (once when not given). Fails as soon as a
    /// child fails, succeeds after the last round.
    /// </summary>
    public class Repeat : CompositeNode
    {
        private int m_count = 1;
        private int m_round;
        private int m_current;
        private bool m_nextRound;

        public Repeat( BehaviorTree tree )
            : base( tree )
        {
        }

        public override bool SetParameter( string name, string value )
        {
            if( name == "count" )
            {
                return int.TryParse( value, out m_count );
            }

            return false;
        }

        protected override void OnInitialize( AiData data )
        {
            m_round = 0;
            m_current = 0;
            m_nextRound = false;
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
                m_current = 0;
                if( ++m_round >= m_count )
                {
                    Status = NodeResult.Success;
                    return;
                }

                // The next round starts on this node's next update, so a round whose children
                // all finish at once takes one tick instead of looping within it.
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
