/*
 * Shared decision definition resolved from YAML. FromData links the action and considerations by
 * id from the bank, which must already hold them, and stores raw action parameter values by id.
 * CharacterDecision reads these properties to build per-character copies with converted parameters
 * and private considerations.
 */
using System;
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;

namespace ELNONEX.AI.Utility
{
	/// link to code imp
	public class Decision : FromData<ELNONEX.AI.Utility.Data.Decision>
	{
		private float m_weight;
		private Action m_action;
		private string m_description;
		private List<Consideration> m_considerations = new List<Consideration>();
		private Dictionary<int, object> m_actionParams = new Dictionary<int,object>();

		public Dictionary<int, object> actionParams { get { return m_actionParams; }}
		public Action action { get { return m_action; }}
		public string description { get { return m_description; }}
		public List<Consideration> considerations { get { return m_considerations; }}
		public float weight { get { return m_weight; }}

		public void FromData(ELNONEX.AI.Utility.Data.Decision data, DataBank bank)
		{
			m_description = data.description;
			m_weight = data.weight;
			// An unknown action or consideration id throws KeyNotFoundException.
			m_action = bank.actions[data.action_id];
			if (data.considerations != null)
			{
				for (int i = 0; i < data.considerations.Count; i++)
				{
					m_considerations.Add(bank.considerations[data.considerations[i]]);
				}
			}

			if (data.action_parameters != null)
			{
				for (int i = 0; i < data.action_parameters.Count; i++)
				{
					var ap = data.action_parameters[i];
					// Values stay raw here; CharacterDecision converts them.
					m_actionParams[ap.id] = ap.value;
				}
			}
		}
	}
}
