// Stands in for the JSON writer of the JsonFx copy shipped inside the A* Pathfinding Project
// (Pathfinding.Serialization.JsonFx), which can't be had. Writing hands on to Newtonsoft.Json,
// with JsonFx's choices: public fields and read/write properties only, enums by name.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonWriter
	{
		private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			ContractResolver = new JsonFxContractResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			Converters = { new StringEnumConverter() }
		};

		public static string Serialize(object value)
		{
			return JsonConvert.SerializeObject(value, s_settings);
		}
	}
}
