// Stands in for JsonFx (Pathfinding.Serialization.JsonFx): JsonReader/JsonWriter handing on to Newtonsoft.Json.
// Untyped reads give Dictionary<string, object>, arrays (string[] when all strings, else object[]) and primitives;
// enums are written by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Pathfinding.Serialization.JsonFx
{
	public static class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			if (string.IsNullOrEmpty(value)) return default(T);
			var token = JToken.ReadFrom(new JsonTextReader(new System.IO.StringReader(value)) { DateParseHandling = DateParseHandling.None });
			var t = typeof(T);
			if (t == typeof(object)) return (T)Plain(token);
			var args = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>) ? t.GetGenericArguments() : null;
			if (args != null && args[0] == typeof(string) && (args[1] == typeof(object) || args[1] == typeof(Array)))
			{
				var dict = (IDictionary)Activator.CreateInstance(t);
				foreach (var p in (JObject)token) dict[p.Key] = Plain(p.Value);
				return (T)dict;
			}
			return token.ToObject<T>(JsonSerializer.Create(JsonWriter.Settings));
		}

		static object Plain(JToken token)
		{
			switch (token)
			{
			case JObject o: return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
			case JArray a:
				var items = a.Select(Plain).ToArray();
				return items.All(i => i is string) ? items.Cast<string>().ToArray() : (object)items;
			case JValue v when v.Value is long l && l >= int.MinValue && l <= int.MaxValue: return (int)l;
			default: return ((JValue)token).Value;
			}
		}
	}

	public static class JsonWriter
	{
		internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };

		public static string Serialize(object value) { return JsonConvert.SerializeObject(value, Settings); }
	}
}
