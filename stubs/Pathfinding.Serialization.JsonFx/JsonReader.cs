// Stands in for the JSON reader of the JsonFx copy shipped inside the A* Pathfinding Project
// (Pathfinding.Serialization.JsonFx), which can't be had. Parsing and typed mapping hand on to
// Newtonsoft.Json; values read into an untyped place (object, Dictionary<string, object>) come out
// as JsonFx gives them: objects as Dictionary<string, object>, arrays as typed arrays, whole
// numbers as int (long when too large), other numbers as double.
using Newtonsoft.Json;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader
	{
		private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			DateParseHandling = DateParseHandling.None,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ContractResolver = new JsonFxContractResolver(),
			Converters = { new UntypedValueConverter() }
		};

		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(value, s_settings);
		}

		public static object Deserialize(string value)
		{
			return Deserialize<object>(value);
		}
	}
}
