/*
 * Top-level shape of the AI YAML document, holding each definition list that DataBank indexes by
 * id.
 */
using System;
using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Data
{
	public class Root
	{
		public int version { get; set; }
		public List<Parameter> parameters { get; set; }
		public List<Action> actions { get; set; }
		public List<Consideration> considerations { get; set; }
		public List<Decision> decisions { get; set; }
		public List<Character> characters { get; set; }
	}

}
