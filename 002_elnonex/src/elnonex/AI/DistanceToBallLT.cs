/*
 * Condition node that succeeds when the vehicle's own DistanceToBall result is below the
 * configured "value".
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
	public class DistanceToBallLT : Node
	{
		private float m_distance;
		
		public DistanceToBallLT () 
		{
		}

		public override bool SetParameter( string name, string value )
		{
			if( name == "value" ) {
				float distance;
				// Parsing into a local keeps the previous threshold when the text is not a number.
				if( !float.TryParse( value, out distance ) ) {
					return false;
				}
				m_distance = distance;
				return true;
			}
			
			return false;
		}
		
		protected override NodeResult OnUpdate( ELNONEX.AI.Core.AiData data )
		{
			VehicleAIData vehicle = (VehicleAIData)data.Data;
			if( vehicle == null ) {
				return NodeResult.Failure;
			}
			
			// With no value set the threshold stays 0, so this fails for any distance of 0 or
			// more.
			return vehicle.DistanceToBall() < m_distance ? NodeResult.Success : NodeResult.Failure;	
		}
	}
}
