using System.Collections.Generic;

namespace ELNONEX.AI.Utility.Data
{
    // used to override settings of a consideration
    // all values set here override the consideration for a specific decision
    public class ConsiderationOverride
    {
        public int consideration_id { get; set; }

        // curve
        private CurveType m_curve_type;
        /// <summary>
        /// NaN marks a curve value the override leaves unchanged. curve_type is left unchanged when
        /// it is CurveType.Null.
        /// </summary>
        private float m_curve_a = float.NaN;
        private float m_curve_b = float.NaN;
        private float m_curve_c = float.NaN;
        private float m_curve_m = float.NaN;

        public CurveType curve_type { get { return m_curve_type; } set { m_curve_type = value; } }
        public float curve_a { get { return m_curve_a; } set { m_curve_a = value; } }
        public float curve_b { get { return m_curve_b; } set { m_curve_b = value; } }
        public float curve_c { get { return m_curve_c; } set { m_curve_c = value; } }
        public float curve_m { get { return m_curve_m; } set { m_curve_m = value; } }

        /// <summary>
        /// Each override parameter id must exist in the bank's parameters.
        /// </summary>
        public List<ParameterOverride> parameters { get; set; }
    }
}
