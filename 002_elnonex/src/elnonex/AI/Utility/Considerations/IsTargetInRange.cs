/*
 * Consideration scoring the distance between the first targets of two configured kinds. It returns
 * -1 when either parameter is missing and float.MaxValue when either kind has no targets.
 */
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;
using ELNONEX.Utils;
using UnityEngine;

namespace ELNONEX.AI.Utility.Considerations
{
	public class IsTargetInRange
	{
		public static float Score(DecisionContext context, Dictionary<int, object> parameters)
		{
			if (Parameter.GetData(parameters, ParamIds.TARGET, out Target targetA, true) == false ||
			    Parameter.GetData(parameters, ParamIds.OTHER_TARGET, out Target targetB, true) == false)
			{
				return -1;
			}

			Vector3 posA = Vector3.zero;
			Vector3 posB = Vector3.zero;
			List<ITargetInfo> lst = context.GetTargets(targetA);
			if (lst == null || lst.Count == 0)
			{
				return float.MaxValue;
			}

			posA = lst[0].GetPosition();

			lst = context.GetTargets(targetB);
			if (lst == null || lst.Count == 0)
			{
				return float.MaxValue;
			}

			posB = lst[0].GetPosition();
			// A full 3D distance, so height differences count.
			return Vector3.Distance(posA, posB);
		}
	}
}
