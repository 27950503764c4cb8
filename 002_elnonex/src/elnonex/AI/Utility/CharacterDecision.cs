/*
 * Per-character copy of a Decision. It takes the shared definition's action, description,
 * parameters and considerations, then applies the character's overrides of weight, consideration
 * curves and action parameters. ComputeScore starts from the weight and multiplies in each
 * consideration's score, after a compensation that depends on how many considerations there are.
 */
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
	public class CharacterDecision
	{
		private float m_weight;
		private Action m_action;
		private string m_description;
		private List<CharacterDecisionConsideration> m_considerations = new List<CharacterDecisionConsideration>();
		private Dictionary<int, object> m_actionParams = new Dictionary<int, object>();

		public CharacterDecision(ELNONEX.AI.Utility.Data.CharacterDecision data, DataBank db)
		{
			// An id missing from the bank throws KeyNotFoundException from the dictionary indexer.
			Decision decisionDef = db.decisions[data.id];
			m_action = decisionDef.action;
			m_actionParams = new Dictionary<int, object>();
			foreach (KeyValuePair<int, object> pair in decisionDef.actionParams)
			{
				Parameter param = db.parameters[pair.Key];
				m_actionParams[pair.Key] = param.ConvertValue(pair.Value);
			}
			m_description = decisionDef.description;

			// The data class defaults weight to NaN, so NaN means the character gave no weight and
			// the definition's weight is used.
			if (float.IsNaN(data.weight) == false)
			{
				m_weight = data.weight;
			}
			else
			{
				m_weight = decisionDef.weight;
			}

			List<Consideration> considerationDefs = decisionDef.considerations;
			Dictionary<int, int> indexPerId = new Dictionary<int, int>();
			for (int i = 0; i < considerationDefs.Count; i++)
			{
				Consideration c = considerationDefs[i];
				indexPerId[c.id] = i;
				// Each consideration gets its own CharacterDecisionConsideration, so overrides
				// never alter the shared Consideration. indexPerId maps each consideration id to
				// its position in the list.
				m_considerations.Add(new CharacterDecisionConsideration(c, db));
			}

			// if override any consideration do it now
			if (data.considerations != null)
			{
				for (int i = 0; i < data.considerations.Count; i++)
				{
					ConsiderationOverride o = data.considerations[i];
					// An override naming a consideration this decision doesn't have throws
					// KeyNotFoundException.
					int index = indexPerId[o.consideration_id];
					m_considerations[index].Override(o, db);
				}
			}

			if (data.action_parameters != null)
			{
				for (int i = 0; i < data.action_parameters.Count; i++)
				{
					ActionParameter a = data.action_parameters[i];
					Parameter param = db.parameters[a.id];
					param.SetDictValue(m_actionParams, a.value);
				}
			}
		}

		public Dictionary<int, object> actionParams
		{
			get { return m_actionParams; }
		}

		public Action action
		{
			get { return m_action; }
		}

		public string description
		{
			get { return m_description; }
		}

		public float ComputeScore(DecisionContext context, float min)
		{
			float score = bonusFactor(context);
			// The weight is 1 - 1/n for n considerations, e.g. 0.75 for four. With none the loop
			// never runs.
			float considerationWeight = (1.0f - (1.0f/m_considerations.Count));
			for (int i = 0; i < m_considerations.Count; i++)
			{
				// Each factor is clamped to [0,1], so a non-negative score can only fall. Stopping
				// once it is below min skips the remaining considerations. A NaN min never stops
				// the loop.
				if (score < 0 || score < min)
				{
					break;
				}

				CharacterDecisionConsideration consideration = m_considerations[i];
				float result = consideration.ComputeScore(context);
				result = Compensate(result, considerationWeight);
				result = Mathf.Clamp01(result);
				score *= result;
			}
			return score;
		}

		public float bonusFactor(DecisionContext context)
		{
			return m_weight;
		}

		/// <summary>
		/// Lifts mid-range scores and keeps 0 and 1 fixed. Example: score 0.5 and weight 0.75 give
		/// len 0.375 and a result of 0.6875.
		/// </summary>
		private float Compensate(float score, float considerationWeight)
		{
			float len = (1 - score) * considerationWeight;
			return score + (len * score);
		}
	}
}
