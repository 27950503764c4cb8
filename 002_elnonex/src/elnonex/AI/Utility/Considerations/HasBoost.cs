/*
 * Consideration scoring the boost of the first target of the configured kind, using Self when no
 * target parameter is set. It returns -1 when that kind has no targets.
 */
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;

namespace ELNONEX.AI.Utility.Considerations
{
	public class HasBoost
	{
		public static float Score(DecisionContext context, Dictionary<int, object> parameters)
		{
			Target tg;
			if (Parameter.GetData(parameters, ParamIds.TARGET, out tg, false) == false)
			{
				tg = Target.Self;
			}

			List<ITargetInfo> targets = context.GetTargets(tg);
			if (targets != null && targets.Count > 0)
			{
				return targets[0].GetBoost();
			}

		    return -1f;
		}
	}
}
