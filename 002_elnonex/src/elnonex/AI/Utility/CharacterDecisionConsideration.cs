/*
 * Per-decision copy of a Consideration that a character can override. It keeps the definition's
 * score method, a separate Curve and its own converted parameter map. Override then replaces curve
 * fields and parameters from a ConsiderationOverride. ComputeScore calls the static Score method
 * by reflection and maps its raw value through the curve.
 */
using System.Collections.Generic;
using System.Reflection;
using ELNONEX.AI.Utility.Data;
using UnityEngine;

namespace ELNONEX.AI.Utility
{
	public class CharacterDecisionConsideration
	{
		private int m_id;
		private MethodInfo m_scoreMethod;
		private Curve m_curve;
		private Dictionary<int, object> m_parameters = new Dictionary<int, object>();

		public CharacterDecisionConsideration(Consideration consideration, DataBank db)
		{
			m_id = consideration.id;
			m_scoreMethod = consideration.scoreMethod;
			// The curve is a copy of the definition's instance, so Override writes through the
			// property setters stay local.
			m_curve = consideration.curve != null
				? new Curve(consideration.curve.type, consideration.curve.m, consideration.curve.a, consideration.curve.b, consideration.curve.c)
				: null;
			List<int> pIds = consideration.ParametersId;
			for (int i = 0; i < pIds.Count; i++)
			{
				// Values come converted through getParameterValue, so this map holds typed values
				// rather than raw YAML ones.
				m_parameters[pIds[i]] = consideration.getParameterValue(pIds[i], db);
			}
		}

		public void Override(ConsiderationOverride data, DataBank db)
		{
			// Overrides for any other consideration id are ignored.
			if (data.consideration_id != m_id)
			{
				return;
			}

			// A Null curve type or a NaN field means "keep the current value".
			// ConsiderationOverride's curve fields default to NaN.
			if (data.curve_type != CurveType.Null)
			{
				m_curve.type = data.curve_type;
			}

			if (float.IsNaN(data.curve_a) == false)
			{
				m_curve.a = data.curve_a;
			}

			if (float.IsNaN(data.curve_b) == false)
			{
				m_curve.b = data.curve_b;
			}

			if (float.IsNaN(data.curve_c) == false)
			{
				m_curve.c = data.curve_c;
			}

			if (float.IsNaN(data.curve_m) == false)
			{
				m_curve.m = data.curve_m;
			}

			if( data.parameters != null )
			{
				for (int i = 0; i < data.parameters.Count; i++)
				{
					ParameterOverride p = data.parameters[i];
					var param = db.parameters[p.id];
					param.SetDictValue(m_parameters, p.value);
				}
			}
		}

		public float ComputeScore(DecisionContext context)
		{
			if (m_scoreMethod == null)
			{
				RiDebug.LogError("Consideration does not have a scoring function, aborting.");
				return float.MaxValue;
			}
			object[] parameters = new object[] { context, m_parameters };
			// Score must be public static, take (DecisionContext, Dictionary<int, object>) and
			// return a float. The boxed result is unboxed here.
			float value = (float)m_scoreMethod.Invoke(null, parameters);
			value = m_curve.Compute(value);
			return value;
		}
	}
}
