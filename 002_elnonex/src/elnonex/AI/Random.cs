/*
 * Behaviour-tree node that succeeds at random, with the "percent" parameter as the chance: 0.25
 * succeeds about one update in four.
 */
using ELNONEX.AI.Core;

namespace ELNONEX.AI
{
	public class Random : Node
	{

		private float m_percent;

		public override bool SetParameter(string name, string value)
		{
			if (name == "percent")
			{
				return float.TryParse(value, out m_percent);
			}
			return false;
		}

		protected override NodeResult OnUpdate(AiData data)
		{
			if (m_percent >= UnityEngine.Random.Range(0f, 1f))
			{
				return NodeResult.Success;
			}
			return NodeResult.Failure;
		}
	}
}
