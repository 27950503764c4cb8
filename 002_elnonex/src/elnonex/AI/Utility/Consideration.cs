/*
 * Shared consideration definition built from YAML. FromData resolves the static Score method of
 * the named class and builds the Curve. It stores raw parameter values by id.
 * CharacterDecisionConsideration copies from it through these properties and getParameterValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ELNONEX.AI.Utility.Data;

namespace ELNONEX.AI.Utility
{
	/// link to code imp
	public class Consideration : FromData<ELNONEX.AI.Utility.Data.Consideration>
	{
		private int m_id;
		private MethodInfo m_scoreMethod;
		private Curve m_curve;
		private Dictionary<int, object> m_parameters = new Dictionary<int, object>();

		public Curve curve { get { return m_curve; } }

		/// <summary>
		/// Returns a new list on each call, so callers can't change this definition's key set.
		/// </summary>
		public List<int> ParametersId { get { return new List<int>(m_parameters.Keys); } }
		public int id { get { return m_id; } }
		public MethodInfo scoreMethod { get { return m_scoreMethod; } }

		/// <summary>
		/// A missing or null value returns null. Any other value is converted by the bank's
		/// Parameter for that id, which must exist or the indexer throws.
		/// </summary>
		public object getParameterValue(int id, DataBank db)
		{
			object value = null;
			m_parameters.TryGetValue(id, out value);
			if (value != null)
			{
				Parameter param = db.parameters[id];
				return param.ConvertValue(value);
			}
			return value;
		}

		public void FromData(ELNONEX.AI.Utility.Data.Consideration data, DataBank db)
		{
			if (data == null)
			{
				RiDebug.LogError("data is null.");
				return;
			}

			m_id = data.id;
			// Looks up the class in ELNONEX.AI.Utility.Considerations. An unknown name is logged and
			// leaves m_scoreMethod null.
			Type considerationType = Type.GetType(String.Format("ELNONEX.AI.Utility.Considerations.{0}", data.className));

			if (considerationType == null)
			{
				RiDebug.LogErrorFormat("Consideration {0} - '{1}' does not link to code, the class name does not exist", data.id, data.className);
			}
			else
			{
				m_scoreMethod = considerationType.GetMethod("Score", BindingFlags.Static | BindingFlags.Public);
			}

			m_curve = new Curve(data.curve_type, data.curve_m, data.curve_a, data.curve_b, data.curve_c);

			if (data.parameters != null)
			{
				for (int i = 0; i < data.parameters.Count; i++)
				{
					var p = data.parameters[i];
					// Values stay raw here. A repeated id keeps its last value.
					m_parameters[p.id] = p.value;
				}
			}
		}
	}
}
