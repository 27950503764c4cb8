/*
 * Response curve mapping a consideration's raw value to a score, using the formula selected by
 * type with m, a, b and c. The setters let per-character overrides change their own copy.
 */
using System;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
	public class Curve
	{
		private CurveType m_type;
		private float m_curve_m;
		private float m_curve_a;
		private float m_curve_b;
		private float m_curve_c;

		public Curve(CurveType type, float m, float a, float b, float c)
		{
			m_type = type;
			m_curve_m = m;
			m_curve_a = a;
			m_curve_b = b;
			m_curve_c = c;
		}

		public CurveType type { get { return m_type; } set { m_type = value; } }
		public float a { get { return m_curve_a; } set { m_curve_a = value; } }
		public float b { get { return m_curve_b; } set { m_curve_b = value; } }
		public float c { get { return m_curve_c; } set { m_curve_c = value; } }
		public float m { get { return m_curve_m; } set { m_curve_m = value; } }
		
		public float Compute(float value)
		{
			switch (m_type)
			{
				case CurveType.Linear:
					// Example: m 0.5, b 1, c 0 and value 1 give 1.0.
					return m_curve_m * (value + m_curve_b) + m_curve_c;
				case CurveType.Logistic:
					// The slope is a times b. A value of 0 always gives 0.5.
					return 1.0f / (1.0f + Mathf.Pow((float) Math.E, -m_curve_a * value * m_curve_b));
				case CurveType.Quadrictic:
					return m_curve_m * value * value + m_curve_b * value + m_curve_c;
				case CurveType.Logit:
					return m_curve_m * Mathf.Log(value / (1 - m_curve_b * value)) + m_curve_c;
				case CurveType.Bool:
					return value >= 1.0f ? 1f : 0f;
			}
			// Any other type, such as Null, returns float.MinValue, which clamps to 0 in
			// CharacterDecision.
			return float.MinValue;
		}
	}
}
