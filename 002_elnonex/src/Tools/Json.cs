using Newtonsoft.Json;

namespace Tools
{
	/// <summary>
	/// Reads and writes the game's JSON (server replies, app data sections, chat messages):
	/// public fields by name, unknown names ignored.
	/// </summary>
	public static class Json
	{
		private static readonly JsonSerializerSettings SETTINGS = new JsonSerializerSettings
		{
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
		};

		/// <summary>
		/// No text gives the type's default (null for a class).
		/// </summary>
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(json, SETTINGS);
		}

		public static string ToJson(object value)
		{
			return JsonConvert.SerializeObject(value, SETTINGS);
		}
	}
}
