/*
 * Action node that keeps the vehicle on the ball while the ball is near. It succeeds once the ball
 * is more than 10 units away on the ground plane, or once a positive timeout has passed since
 * initialization. Otherwise it keeps running, jumping at an overhead ball within 3 units and
 * driving at the ball whenever the vehicle's |z| exceeds the ball's.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
	public class DefendGoal : Node
	{
		private float m_timeout;
		/// <summary>
		/// Holds Time.time from OnInitialize, and the timeout is measured from it.
		/// </summary>
		private float m_timeStart;

		public DefendGoal ()
		{
		}

		public override bool SetParameter( string name, string value )
		{
			if( name == "timeout" && float.TryParse( value, out m_timeout ) ) {
				return true;
			}
	
			return false;
		}
		
		protected override void OnReset()
		{
			m_timeStart = 0;
		}
		
		protected override void OnInitialize( AiData data )
		{
			m_timeStart = Time.time;
		}

		protected override NodeResult OnUpdate( AiData data )
		{
			VehicleAIData vehicle = (VehicleAIData)data.Data;
			if( vehicle == null ) {
				return NodeResult.Failure;
			}
			
			Vector3 ballPosition = vehicle.Ball.position;
			ballPosition.y = 0;

			Vector3 position = vehicle.GetPosition();
			position.y = 0;
			
			Vector3 ourGoalFront = vehicle.GetFrontOfGoal( true );
			ourGoalFront.y = 0;
			
			float distanceToBall = Vector3.Distance( ballPosition, position );
			
			if( distanceToBall > 10.0f ) {
				return NodeResult.Success;
			}

			// If close to the ball and not already jumping, try to hit it
			if( !vehicle.isJumping() && distanceToBall < 3.0f && vehicle.IsBallAbovePlayer() ) {
				vehicle.Jump(false);
				RiDebug.LogFormat( "AI: {0} - {1}", vehicle.Name, "is jumping to hit ball" );
			}
			
			// Example: a vehicle at z=-20 and a ball at z=-12 give 20 > 12, so the vehicle drives
			// at the ball and the timeout check is skipped that frame.
			if( Mathf.Abs(position.z) > Mathf.Abs(ballPosition.z) ) {
				vehicle.MoveTowards( ballPosition, 1, false );
				return NodeResult.Running;
			}
			
			// A timeout of 0 or less disables it, and an unset timeout is 0. For example, a
			// timeout of 5 started at t=10 succeeds once t passes 15.
			if( m_timeout > 0 && ( Time.time - m_timeStart ) > m_timeout ) {
				return NodeResult.Success;
			}
			
			return NodeResult.Running;
		}
	}
}
