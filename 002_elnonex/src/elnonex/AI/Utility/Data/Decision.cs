/*
 * YAML form of a decision: description, weight, action id, consideration ids and action parameter
 * values, all resolved by id through the DataBank.
 */
using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Data
{
    public class Decision : IDable
    {
        public int id { get; set; }
        public string description { get; set; }
        public float weight { get; set; }
        public int action_id { get; set; } // Action
        public bool score_all_targets { get; set; }
        public List<int> considerations { get; set; }
        public List<ActionParameter> action_parameters { get; set; }
        public int getId() { return id; }
    }
}
