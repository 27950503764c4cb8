// Part of the stand-in for Pathfinding.Serialization.JsonFx: turns JSON read into an untyped place
// (object) into the values JsonFx gives: Dictionary<string, object> for objects, an array typed by
// the type all its items can be held as (e.g. [[{...}],[]] gives object[][]; else object[]), int or
// long for whole numbers, double for the others, string, bool and null.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pathfinding.Serialization.JsonFx
{
	internal class UntypedValueConverter : JsonConverter
	{
		public override bool CanWrite
		{
			get { return false; }
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(object);
		}

		public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			return ToValue(JToken.ReadFrom(reader));
		}

		public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}

		public static object ToValue(JToken token)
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
					Type itemType = null;
					bool mixed = false;
					foreach (JToken item in (JArray)token)
					{
						object value = ToValue(item);
						items.Add(value);
						Type type = value == null ? typeof(object) : value.GetType();
						if (itemType == null)
						{
							itemType = type;
						}
						else if (!itemType.IsAssignableFrom(type))
						{
							if (type.IsAssignableFrom(itemType))
							{
								itemType = type;
							}
							else
							{
								mixed = true;
							}
						}
					}
					Array array = Array.CreateInstance(mixed || itemType == null ? typeof(object) : itemType, items.Count);
					for (int i = 0; i < items.Count; i++)
					{
						array.SetValue(items[i], i);
					}
					return array;
				case JTokenType.Integer:
					object number = ((JValue)token).Value;
					if (number is long)
					{
						long whole = (long)number;
						if (whole >= int.MinValue && whole <= int.MaxValue)
						{
							return (int)whole;
						}
						return whole;
					}
					return Convert.ToDouble(number);
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
