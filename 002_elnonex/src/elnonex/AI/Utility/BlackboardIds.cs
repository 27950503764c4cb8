/*
 * Named integer ids for a target position and a target, for int-keyed maps such as
 * DecisionContext.Blackboard.
 */
namespace ELNONEX.AI.Utility
{
	public class BlackboardIds
	{
		public const int TargetPosition = 1;
		public const int Target         = 2;
	}
}
