/*
 * Condition node that succeeds when the vehicle is farther than "value" from the front-of-goal
 * point of the chosen goal, measured on the ground plane. The "goal" parameter picks ours or
 * theirs, and because m_ourGoal defaults to false, an unset goal means theirs.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
	public class DistanceToGoalCenterGT : Node
	{
		private bool m_ourGoal;
		private float m_distance;

		public DistanceToGoalCenterGT () 
		{
		}
		
		public override bool SetParameter( string name, string value )
		{
			if( name == "value" ) {
				float distance;
				if( !float.TryParse( value, out distance ) ) {
					return false;
				}
				m_distance = distance;
				return true;
			}
			
			// Only the exact strings "ours" and "theirs" are accepted. Anything else returns false
			// and leaves the setting unchanged.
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

			Vector3 goalFrontPosition = vehicle.GetFrontOfGoal( m_ourGoal );
			goalFrontPosition.y = 0;
			
			float distance = Vector3.Distance(goalFrontPosition, position);
			// Example: a vehicle at (3,1,4) and a goal front at the origin give 5 after
			// flattening, which succeeds for value 4 and fails for value 5.
			return distance > m_distance ? NodeResult.Success : NodeResult.Failure;
		}
	}
}
