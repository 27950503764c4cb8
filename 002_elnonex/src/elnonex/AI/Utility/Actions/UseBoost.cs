/*
 * Utility action that turns on the acting vehicle's boost flag when it begins and reports done on
 * its first update.
 */
using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Actions
{
	public class UseBoost
	{
		public static void Begin(DecisionContext context, Dictionary<int, object> parameters)
		{
			VehicleTargetInfo self = context.GetSelf();
			self.GetVehicleData().vehicleData.vehicleParams.isBoost = true;
		}

		public static bool Update(DecisionContext context)
		{
			return true;
		}
	}
}
