using System;
using System.Collections.Generic;
using System.Reflection;
using ELNONEX.AI.Utility.Data;

namespace ELNONEX.AI.Utility
{
	/// link to code imp
	public class Action : FromData<ELNONEX.AI.Utility.Data.Action>
	{
		private MethodInfo m_actionBeginMethod;
		private MethodInfo m_actionUpdateMethod;

		/// <summary>
		/// Finds the static Begin and Update methods by class name in ELNONEX.AI.Utility.Actions. An
		/// unknown name leaves both null.
		/// </summary>
		public void FromData(ELNONEX.AI.Utility.Data.Action data, DataBank db)
		{
			Type actionType = Type.GetType(String.Format("ELNONEX.AI.Utility.Actions.{0}", data.className));

			if (actionType == null)
			{
				return;
			}

			m_actionBeginMethod = actionType.GetMethod("Begin", BindingFlags.Static | BindingFlags.Public);
			m_actionUpdateMethod = actionType.GetMethod("Update", BindingFlags.Static | BindingFlags.Public);
		}

		public void Begin(DecisionContext context, Dictionary<int, object> parameters)
		{
			if (m_actionBeginMethod != null)
			{
				object[] parms = new object[] { context, parameters };
				// The target method must be static and take (DecisionContext, Dictionary<int,
				// object>).
				m_actionBeginMethod.Invoke(null, parms);
			}
			else
			{
				RiDebug.LogError("Could not start action as it doesn't exist");
			}
		}

		/// <summary>
		/// run every frame until the action completes
		/// </summary>
		/// <returns>bool: if done</returns>
		public bool Update(DecisionContext context)
		{
			if (m_actionUpdateMethod != null)
			{
				object[] parms = new object[] { context };
				object ret = m_actionUpdateMethod.Invoke(null, parms);
				// The target Update must return bool, or the cast throws.
				return (bool)ret;
			}

			RiDebug.LogError("Could not update action as it doesn't exist");
			// A missing Update reports the action as finished, so callers do not wait forever.
			return true;
		}
	}
}
