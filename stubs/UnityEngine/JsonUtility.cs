// Stand-in for Unity's UnityEngine.JsonUtility: serialises for real what the engine serialises — public and
// [SerializeField] fields of the object and of nested [Serializable] classes/structs, arrays and List<T>; enums as
// numbers; dictionaries, properties and static fields are left out; nested objects are never null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Both directions walk the same field list, taken from the top base class down to the type
    /// itself and cut off at the engine's base classes, so whatever IsSerializable accepts here is
    /// both written and read.
    /// </summary>
    public static class JsonUtility
    {
        const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    WriteObject(writer, obj, 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = NewInstance(type);
            // Text that is not valid JSON makes JsonDocument.Parse throw System.Text.Json's
            // JsonException, where Unity throws an ArgumentException reporting a JSON parse error.
            using (JsonDocument document = JsonDocument.Parse(json))
                target = ReadObject(document.RootElement, target, 0);
            return target;
        }

        static object NewInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo field in t.GetFields(k_Fields))
                    if (!field.IsStatic && !field.IsInitOnly && !field.IsNotSerialized
                        && (field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && IsSerializable(field.FieldType))
                        yield return field;
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            // The recursion accepts an array of arrays or of lists, and a list of lists, so jagged
            // arrays and nested lists are written and read here, unlike Unity, which leaves such
            // fields out.
            if (type.IsArray)
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsGenericType || type.IsAbstract || type.IsInterface)
                return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            if (depth < 10)
                foreach (FieldInfo field in SerializedFields(obj.GetType()))
                {
                    writer.WritePropertyName(field.Name);
                    WriteValue(writer, field.GetValue(obj), field.FieldType, depth + 1);
                }
            writer.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string))
                writer.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool))
                writer.WriteBooleanValue((bool)value);
            else if (type.IsEnum)
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (type == typeof(float))
                writer.WriteRawValue(FormatFloat((float)value));
            else if (type == typeof(double))
                writer.WriteRawValue(FormatDouble((double)value));
            else if (type == typeof(char))
                writer.WriteNumberValue((char)value);
            else if (type == typeof(ulong))
                writer.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive)
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }
            else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                writer.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                        WriteValue(writer, item, element, depth + 1);
                writer.WriteEndArray();
            }
            else
                WriteObject(writer, value ?? NewInstance(type), depth);
        }

        static string FormatFloat(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f))
                return "0";
            return f.ToString("R", CultureInfo.InvariantCulture);
        }

        static string FormatDouble(double d)
        {
            if (double.IsNaN(d) || double.IsInfinity(d))
                return "0";
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        static object ReadObject(JsonElement element, object target, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object || depth > 10)
                return target;
            foreach (FieldInfo field in SerializedFields(target.GetType()))
                if (element.TryGetProperty(field.Name, out JsonElement value))
                {
                    object current = field.GetValue(target);
                    object read = ReadValue(value, field.FieldType, current, depth + 1);
                    if (!typeof(Object).IsAssignableFrom(field.FieldType))
                        field.SetValue(target, read);
                }
            return target;
        }

        static object ReadValue(JsonElement value, Type type, object current, int depth)
        {
            try
            {
                if (type == typeof(string))
                    return value.ValueKind == JsonValueKind.String ? value.GetString() : value.ValueKind == JsonValueKind.Null ? "" : value.GetRawText();
                if (type == typeof(bool))
                    return value.ValueKind == JsonValueKind.True || (value.ValueKind == JsonValueKind.Number && value.GetDouble() != 0);
                if (type.IsEnum)
                    return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString(), true) : Enum.ToObject(type, value.GetInt64());
                if (type.IsPrimitive)
                {
                    double number = value.ValueKind == JsonValueKind.String
                        ? double.Parse(value.GetString(), CultureInfo.InvariantCulture)
                        : value.GetDouble();
                    return type == typeof(char) ? (object)(char)number : Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
                }
                if (typeof(Object).IsAssignableFrom(type))
                    return current;
                if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    if (value.ValueKind == JsonValueKind.Array)
                        foreach (JsonElement item in value.EnumerateArray())
                            list.Add(ReadValue(item, element, null, depth + 1));
                    if (!type.IsArray)
                        return list;
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
                return ReadObject(value, current ?? NewInstance(type), depth);
            }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is OverflowException || e is ArgumentException)
            {
                return current ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            }
        }
    }
}
