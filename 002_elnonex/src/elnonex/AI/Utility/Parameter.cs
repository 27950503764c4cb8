/*
 * Holds one typed parameter definition loaded from data and turns raw values into that type before
 * storing them in a dictionary keyed by integer id. FromData copies the type and id. SetDictValue
 * then writes ConvertValue's result under that id, and the static GetData reads entries back by
 * ParamIds with a type check. FromData must run before SetDictValue or ConvertValue, because until
 * then the type and id hold their default values.
 */
using System;
using System.Collections.Generic;
using ELNONEX.AI.Utility.Data;

namespace ELNONEX.AI.Utility
{
    public class Parameter : FromData<ELNONEX.AI.Utility.Data.Parameter>
    {

        private ParameterType m_type;
        private int m_id;

        public Parameter()
        {
           
        }

        public void FromData(ELNONEX.AI.Utility.Data.Parameter data, DataBank db)
        {
            m_type = data.type;
            m_id = data.id;
        }

        public void SetDictValue(Dictionary<int, object> dict, object value)
        {
            dict[m_id] = ConvertValue(value);
        }

        /// <summary>
        /// Every type is parsed from value.ToString(), so any object is accepted. A failed parse is
        /// silent and yields false or 0, and for Role, Target and Zone that means the enum value 0.
        /// Example: Float with "abc" returns 0f, and Int with "3.5" returns 0.
        /// </summary>
        public object ConvertValue(object value)
        {
            string strValue = value.ToString();
            switch (m_type)
            {
                case ParameterType.Bool:
                    bool boolOut = false;
                    bool.TryParse(strValue, out boolOut);
                    return boolOut;
                case ParameterType.Float:
                    float floatOut = 0;
                    float.TryParse(strValue, out floatOut);
                    return floatOut;
                case ParameterType.Int:
                    int intOut = 0;
                    int.TryParse(strValue, out intOut);
                    return intOut;
                case ParameterType.Role:
                    int roleInt = 0;
                    int.TryParse(strValue, out roleInt);
                    return (Role)roleInt;
                case ParameterType.Target:
                    int targetInt = 0;
                    int.TryParse(strValue, out targetInt);
                    return (ELNONEX.AI.Utility.Data.Target)targetInt;
                case ParameterType.Zone:
                    int zoneInt = 0;
                    int.TryParse(strValue, out zoneInt);
                    return (ZoneType)zoneInt;
                // String and any unlisted type return the original object unchanged, not its
                // string form.
                case ParameterType.String:
                    return value;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Returns true only when the id is present and the stored object is a T; otherwise result
        /// is default(T). A missing id is logged only when warnAboutMissingParam is set, but a
        /// wrong type is always logged.
        /// </summary>
        public static bool GetData<T>(Dictionary<int, object> parameters, ParamIds id, out T result, bool warnAboutMissingParam = true)
        {
            int intId = (int)id;
            if (!parameters.ContainsKey(intId))
            {
                if (warnAboutMissingParam)
                {
                    RiDebug.LogErrorFormat("Missing parameter {0}", id);
                }

                result = default(T);
                return false;
            }

            object data = parameters[intId];
            // 'is' performs no numeric conversion, so an int stored by ConvertValue cannot be read
            // back as float.
            if (data is T)
            {
                result = (T)data;
                return true;
            }

            RiDebug.LogErrorFormat("Parameter {0} is of wrong type. Expected {1} got {2}", id, typeof(T), data.GetType());
            result = default(T);
            return false;
        }
    }
}
