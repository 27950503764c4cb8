using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Data
{
    public class CharacterDecision
    {
        /// <summary>
        /// NaN means the weight is unset and the decision definition's weight is used.
        /// </summary>
        private float m_weight = float.NaN;
        public int id { get; set; }
        public float weight { get { return m_weight; } set { m_weight = value; } } // in context of choice
        public List<ConsiderationOverride> considerations { get; set; } // a decision can be composed of considerations
        public List<ActionParameter> action_parameters { get; set; }
    }
}
