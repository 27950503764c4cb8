/*
 * Condition node that succeeds while the vehicle's current position lies inside the zone set
 * through the "zone" parameter.
 */
using ELNONEX.AI.Core;
using UnityEngine;

namespace ELNONEX.AI
{
	public class AmIInZone : Node
	{
		private ZoneType m_zone;

		public AmIInZone () 
		{
		}
		
		public override bool SetParameter( string name, string value )
		{
			if( name == "zone" ) {
				// The parser's success flag becomes this parameter's result.
				return ZoneTypeParser.Parse( value, out m_zone );
			}
			return false;
		}

		protected override NodeResult OnUpdate( ELNONEX.AI.Core.AiData data )
		{
			// A zone equal to Invalid fails without consulting the vehicle.
			if( m_zone == ZoneType.Invalid ) {
				return NodeResult.Failure;
			}
			
			VehicleAIData vehicle = (VehicleAIData)data.Data;
			if( vehicle == null ) {
				return NodeResult.Failure;
			}
			
			Vector3 position = vehicle.GetPosition();
			return vehicle.IsPointInZone( m_zone, position ) ? NodeResult.Success : NodeResult.Failure;
		}		
	}
}
