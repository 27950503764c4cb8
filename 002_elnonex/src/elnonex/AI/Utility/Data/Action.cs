using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Data
{
	/// <summary>
	/// YAML form of an action. className names a type in ELNONEX.AI.Utility.Actions.
	/// </summary>
	public class Action : IDable
    {
        public int id { get; set; }
        public string name { get; set; }
        public string className { get; set; }
        public List<int> parameters { get; set; }

        public int getId() { return id; }
    }
}
