/*
 * Condition node that succeeds when the vehicle is inside the chosen goal's bounds, or within
 * "value" of them on the ground plane. Distance is taken to the nearest point of the goal box
 * instead of to a single point.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
	public class DistanceToGoalLT : Node
	{
		private bool m_ourGoal;
		private float m_distance;

		public DistanceToGoalLT()
		{
		}
		
		public override bool SetParameter( string name, string value )
		{
			if( name == "value" ) {
				// Parsing straight into the field means a failed parse resets the threshold to 0.
				if( !float.TryParse( value, out m_distance ) ) {
					return false;
				}
				return true;
			}
			
			if( name == "goal" ) {
				if( value == "ours" ) {
					m_ourGoal = true;
					return true;
				}
				if( value == "theirs" ) {
					m_ourGoal = false;
					return true;
				}
			}
			
			return false;
		}
		
		protected override NodeResult OnUpdate( AiData data )
		{
			VehicleAIData vehicle = (VehicleAIData)data.Data;
			if( vehicle == null ) {
				return NodeResult.Failure;
			}

			Vector3 position = vehicle.GetPosition();
			position.y = 0;

			Bounds goal = vehicle.GetGoal( m_ourGoal );
			// The flattened position has y = 0, and Contains checks all three axes, so this passes
			// only if the box spans that height.
			if( goal.Contains( position ) ) {
				return NodeResult.Success;
			}
			
			// The closest point is clamped to the box, and its height is then dropped. For
			// example, a box spanning x 10 to 12 with the vehicle at x=7 gives 3.
			Vector3 closestPoint = goal.ClosestPoint( position );
			closestPoint.y = 0;
			float distance = Vector3.Distance( closestPoint, position );
			
			return distance < m_distance ? NodeResult.Success : NodeResult.Failure;
		}
	}
}
