/*
 * Turns the deserialized YAML root into id-keyed runtime definitions, one dictionary per kind.
 */
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;

namespace ELNONEX.AI.Utility
{
	public class DataBank
	{
		public Dictionary<int, Parameter> parameters = new Dictionary<int, Parameter>();
		public Dictionary<int, Action> actions = new Dictionary<int, Action>();
		public Dictionary<int, Consideration> considerations = new Dictionary<int, Consideration>();
		public Dictionary<int, Decision> decisions = new Dictionary<int, Decision>();
		public Dictionary<int, Character> characters = new Dictionary<int, Character>();

		public DataBank(Root root)
		{
			// Order matters. Decisions look up actions and considerations, and characters look up
			// decisions and parameters, so each list loads after the ones it refers to.
			loadDict(parameters, root.parameters);
			loadDict(actions, root.actions);
			loadDict(considerations, root.considerations);
			loadDict(decisions, root.decisions);
			loadDict(characters, root.characters);
		}

		private void loadDict<T, D>(Dictionary<int, T> dict, List<D> dataList ) where T: FromData<D>, new() where D: IDable
		{
			if (dataList != null)
			{
				foreach (D data in dataList)
				{
					T def = new T();
					def.FromData(data, this);
					// A null list is skipped. A repeated id overwrites the earlier definition.
					dict[data.getId()] = def;
				}
			}
		}
	}
}
