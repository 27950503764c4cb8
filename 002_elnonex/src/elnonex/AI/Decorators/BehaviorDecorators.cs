/*
 * Defines two decorators that remap the wrapped child's result: Not swaps Success and Failure,
 * while Success reports Success for either outcome. Any other value, such as Running, is returned
 * unchanged.
 */
namespace ELNONEX.AI.Decorators
{
    public class Not : Core.DecoratorNode
    {
        public Not( Core.BehaviorTree tree )
            : base( tree )
        {

        }

        protected override Core.NodeResult ProcessChildResult( Core.NodeResult result )
        {
            switch( result )
            {
                case Core.NodeResult.Failure:   return Core.NodeResult.Success;
                case Core.NodeResult.Success:   return Core.NodeResult.Failure;
                default:                        return result;
            }
        }
    }


    public class Success : Core.DecoratorNode
    {
        public Success( Core.BehaviorTree tree )
            : base( tree )
        {

        }

        protected override Core.NodeResult ProcessChildResult( Core.NodeResult result )
        {
            switch( result )
            {
                case Core.NodeResult.Success:
                case Core.NodeResult.Failure:
                    // With both outcomes mapped here, a child failure can never make this
                    // decorator fail.
                    return Core.NodeResult.Success;

                default: return result;
            }
        }
    }
}
