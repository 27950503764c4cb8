using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Data
{
    /// <summary>
    /// YAML form of a consideration. className names a type in ELNONEX.AI.Utility.Considerations.
    /// </summary>
    public class Consideration : IDable
    {
        public int id { get; set; }
        public string description { get; set; }
        public string className { get; set; }

        // curve
        public CurveType curve_type { get; set; }
        public float curve_a { get; set; }
        public float curve_b { get; set; }
        public float curve_c { get; set; }
        public float curve_m { get; set; }

        public List<ConsiderationParameter> parameters { get; set; }
        public int getId() { return id; }
    }
}
