// Stands in for MiniJSON as shipped in the Facebook SDK for Unity (Facebook.MiniJSON), which can't
// be had. Parsing hands on to Newtonsoft.Json; the result takes MiniJSON's shapes:
// Dictionary<string, object> for objects, List<object> for arrays, long for whole numbers, double
// for the others, string, bool and null. Text that is not JSON gives null.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json));
				reader.DateParseHandling = DateParseHandling.None;
				return ToValue(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToValue(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					Dictionary<string, object> result = new Dictionary<string, object>();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						result[property.Name] = ToValue(property.Value);
					}
					return result;
				case JTokenType.Array:
					List<object> items = new List<object>();
					foreach (JToken item in (JArray)token)
					{
						items.Add(ToValue(item));
					}
					return items;
				case JTokenType.Integer:
					return System.Convert.ToInt64(((JValue)token).Value);
				case JTokenType.Float:
					return System.Convert.ToDouble(((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
