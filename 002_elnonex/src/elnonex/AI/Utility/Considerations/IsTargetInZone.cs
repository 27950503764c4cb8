/*
 * Consideration returning 1 when the first target of the configured kind lies in the configured
 * zone for this vehicle's team. It returns 0 when the target is outside the zone or there are no
 * targets, and -1 when a parameter is missing.
 */
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.AI.Utility.Considerations
{
	public class IsTargetInZone
	{
		public static float Score(DecisionContext context, Dictionary<int, object> parameters)
		{
			if (Parameter.GetData(parameters, ParamIds.TARGET, out Target targetType, true) == false ||
			    Parameter.GetData(parameters, ParamIds.ZONE, out ZoneType zone, true) == false)
			{
				return -1;
			}

			List<ITargetInfo> targets = context.GetTargets((Target) parameters[(int) ParamIds.TARGET]);
			if (targets != null && targets.Count > 0)
			{
				Vector3 pos = targets[0].GetPosition();
				var team = context.GetSelf().GetTeam();
				bool isPointInZone = Services.Get<WorldSimulator>().IsPointInZone(pos, team, zone);
				return isPointInZone ? 1 : 0;
			}

			return 0;
		}
	}
}
