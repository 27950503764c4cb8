/*
 * Behaviour-tree condition that succeeds when no listed team member is nearer the ball than this
 * vehicle, measured on the ground plane.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
	public class AmIClosestTeamMemberToBall : Node
	{
		public AmIClosestTeamMemberToBall () 
		{
		}

		protected override NodeResult OnUpdate( AiData data )
		{
			VehicleAIData vehicle = (VehicleAIData)data.Data;
			if( vehicle == null ) {
				return NodeResult.Failure;
			}

			var distanceToBall = vehicle.DistanceToBall();
			var teamMembers = vehicle.GetTeamMembers();
			var ballPosition = vehicle.Ball.transform.position;
			// Height is dropped so that only horizontal distance is compared.
			ballPosition.y = 0;
			for( int i = 0; i < teamMembers.Count; i++ ) {
				var teamMemberPosition = teamMembers[i].transform.position;
				teamMemberPosition.y = 0;
				var teamMemberDistanceToBall = Vector3.Distance( teamMemberPosition, ballPosition );
				// Strict less-than, so a teammate at exactly the same distance still lets this
				// vehicle succeed.
				if (teamMemberDistanceToBall < distanceToBall) {
					return NodeResult.Failure;
				}
			}
			return NodeResult.Success;
		}	
	}
}
