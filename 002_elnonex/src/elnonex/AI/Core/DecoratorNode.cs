/*
 * Wraps one child: on initialization it marks itself Running and asks the tree to start the child
 * with OnChildDone as the completion callback. That callback stores the child's result, remapped
 * by ProcessChildResult, as Status, which each later update reports.
 */
namespace ELNONEX.AI.Core
{
    public class DecoratorNode : Node
    {
        protected Node m_child;
        protected BehaviorTree m_tree;


        public DecoratorNode( BehaviorTree tree )
        {
            m_tree = tree;
        }

        protected virtual NodeResult ProcessChildResult( NodeResult result ) { return result; }

        public void SetChild( Node child )
        {
            m_child = child;
        }

        protected override NodeResult OnUpdate( AiData data )
        {
            return Status;
        }

        protected override void OnInitialize( AiData data )
        {
            Status = NodeResult.Running;
            m_tree.Start( m_child, OnChildDone );
        }

        protected override void OnReset()
        {
            // SetChild must have been called before any reset.
            m_child.Reset();
        }

        private void OnChildDone( NodeResult result )
        {
            Status = ProcessChildResult( result );
        }
    }
}
