using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Data
{
    // arrangement of decisions
    public class Character : IDable
    {
        public int id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Results within this amount of the best score may be chosen.
        /// </summary>
        public float choice_deviation { get; set; } // the deviation towards picking a non-best choice

        public List<CharacterDecision> decisions { get; set; }
        public int getId() { return id; }
    }
}
