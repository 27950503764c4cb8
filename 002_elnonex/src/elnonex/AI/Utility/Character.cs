/*
 * Runtime character built from YAML data, holding one CharacterDecision per configured decision.
 * makeDecision scores every decision against a DecisionContext. It keeps each result within
 * choice_deviation of the best score and picks one of them uniformly at random, so a deviation of
 * 0 keeps only ties for best.
 */
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
	public class Character : FromData<ELNONEX.AI.Utility.Data.Character>
	{
		private List<CharacterDecision> m_decisions = new List<CharacterDecision>();
		private float m_choiceDeviation;
		
		public void FromData(ELNONEX.AI.Utility.Data.Character data, DataBank db)
		{
			m_choiceDeviation = data.choice_deviation;
			if (data.decisions != null)
			{
				for (int i = 0; i < data.decisions.Count; i++)
				{
					m_decisions.Add(new CharacterDecision(data.decisions[i], db));
				}
			}
		}

		public DecisionResult makeDecision(DecisionContext context)
		{
			float highestScore = float.NaN;
			List<DecisionResult> results = new List<DecisionResult>();
			for (int i = 0; i < m_decisions.Count; i++)
			{
				CharacterDecision decision = m_decisions[i];
				// min stays NaN until a valid score is seen. Comparisons with NaN are false, so
				// the first score always passes.
				float min = float.IsNaN(highestScore) ? highestScore : highestScore - m_choiceDeviation;
				float score = decision.ComputeScore(context, min);
				// Scores below the best minus choice_deviation, or NaN, are dropped. Entries
				// accepted earlier are pruned after the loop if a later best raises the bar.
				if (score < min || float.IsNaN(score))
				{
					continue;
				}

				if (score > highestScore || float.IsNaN(highestScore))
				{
					highestScore = score;
				}

				DecisionResult res = new DecisionResult();
				res.description = decision.description;
				res.action = decision.action;
				res.actionParams = decision.actionParams;
				res.target = null;
				res.score = score;
				results.Add(res);
			}

			// Example with deviation 0.1 and scores 0.5, 0.9, 0.85: all three pass the loop, and
			// this prune removes 0.5 because it is below 0.8.
			results.RemoveAll(r => r.score < highestScore - m_choiceDeviation);
			if (results.Count == 0)
			{
				// Null means there are no decisions or every score was NaN.
				return null;
			}
			return results[UnityEngine.Random.Range(0, results.Count)];
		}
	}
}
