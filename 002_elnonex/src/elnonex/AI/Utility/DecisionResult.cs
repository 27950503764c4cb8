/*
 * One decision chosen by Character.makeDecision, which leaves target null.
 */
using System;
using System.Collections.Generic;

namespace ELNONEX.AI.Utility
{
	public class DecisionResult
	{
		public Action action;
		public Dictionary<int, object> actionParams;
		public object target;
		public float score;
		public String description;
	}
}
