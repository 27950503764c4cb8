// Part of the stand-in for Pathfinding.Serialization.JsonFx: picks the members JsonFx reads and
// writes (public fields, properties that can be both read and written, all properties of an
// anonymous type), leaving out indexers and computed properties such as Vector3.normalized.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
	internal class JsonFxContractResolver : DefaultContractResolver
	{
		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			PropertyInfo info = member as PropertyInfo;
			if (info != null)
			{
				bool anonymous = Attribute.IsDefined(info.DeclaringType, typeof(CompilerGeneratedAttribute));
				if (info.GetIndexParameters().Length > 0 || (!anonymous && (info.GetSetMethod() == null || info.GetGetMethod() == null)))
				{
					property.Ignored = true;
				}
			}
			return property;
		}
	}
}
