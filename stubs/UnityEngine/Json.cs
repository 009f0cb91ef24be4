// Part of the Unity engine stand-in: JsonUtility on System.Text.Json, with public fields only (no properties),
// as the engine serializes: Vector2 is {"x":..,"y":..}, bytes and enums are numbers, missing fields keep
// the values the type's constructor gave them.
using System;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static JsonSerializerOptions Options(bool pretty) => new JsonSerializerOptions
		{
			IncludeFields = true,
			IgnoreReadOnlyFields = true,
			WriteIndented = pretty,
			IndentSize = 4,
			NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
		};

		static readonly JsonSerializerOptions s_compact = Options(false), s_pretty = Options(true);

		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			for (int i = info.Properties.Count - 1; i >= 0; i--)
			{
				if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute)))
					info.Properties.RemoveAt(i);
			}
		}

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? s_pretty : s_compact);
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			return JsonSerializer.Deserialize(json, type, s_compact);
		}
	}
}
