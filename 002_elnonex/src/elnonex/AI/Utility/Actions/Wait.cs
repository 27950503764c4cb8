/*
 * Utility action that does nothing and never reports itself done.
 */
using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Actions
{
	public class Wait
	{
		public static void Begin(DecisionContext context, Dictionary<int, object> parameters)
		{
		}

		public static bool Update(DecisionContext context)
		{
			return false;
		}
	}
}
