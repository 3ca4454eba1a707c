// Stand-in for Unity's JsonUtility on System.Text.Json: Unity's field rules (public or [SerializeField] fields of [Serializable] types,
// lists and arrays, enums as numbers, properties ignored, missing keys keep their defaults).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default(T);
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                object target = Serialization.New(typeof(T));
                ReadObject(doc.RootElement, target, 0);
                return (T)target;
            }
        }

        /// <summary>Reads the JSON's values into the fields of an existing object (a component too), as Unity does.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadObject(doc.RootElement, objectToOverwrite, 0);
            }
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    WriteObject(w, obj, 0);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        // What Unity can serialize in a field: simple values, Unity's own structs, [Serializable] user types, one level of list or array of those.
        static bool Supported(Type t, bool allowList = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (allowList && ElementType(t) != null) return Supported(ElementType(t), false);
            return IsComposite(t);
        }

        static bool IsComposite(Type t) { return Serialization.IsSerializableClass(t) || (t.IsValueType && Serialization.IsEngineType(t)); }

        static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static object ReadObject(JsonElement e, object target, int depth)
        {
            foreach (FieldInfo f in Serialization.Fields(target.GetType(), false))
            {
                if (!Supported(f.FieldType)) continue;
                if (!e.TryGetProperty(f.Name, out JsonElement v))
                {
                    // As Unity's serializer: a field of a serializable class of the game is never left null.
                    if (f.GetValue(target) == null && f.FieldType.IsClass && !f.FieldType.IsArray && !f.FieldType.IsAbstract && f.FieldType.Assembly != typeof(object).Assembly && IsComposite(f.FieldType) && depth < MaxDepth) f.SetValue(target, Serialization.New(f.FieldType));
                    continue;
                }
                if (TryRead(v, f.FieldType, f.GetValue(target), depth, out object value)) f.SetValue(target, value);
            }
            return target;
        }

        static bool TryRead(JsonElement e, Type t, object existing, int depth, out object value)
        {
            value = null;
            switch (e.ValueKind)
            {
                case JsonValueKind.String:
                    if (t != typeof(string)) return false;
                    value = e.GetString();
                    return true;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (t != typeof(bool)) return false;
                    value = e.GetBoolean();
                    return true;
                case JsonValueKind.Number:
                    if (t == typeof(bool) || t == typeof(char) || !(t.IsPrimitive || t.IsEnum)) return false;
                    if (t == typeof(float)) value = (float)e.GetDouble();
                    else if (t == typeof(double)) value = e.GetDouble();
                    else
                    {
                        long n = e.TryGetInt64(out long l) ? l : (long)e.GetDouble();
                        value = t.IsEnum ? Enum.ToObject(t, n) : Convert.ChangeType(t == typeof(ulong) && n < 0 ? 0 : n, t);
                    }
                    return true;
                case JsonValueKind.Array:
                    Type elem = ElementType(t);
                    if (elem == null) return false;
                    IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                    foreach (JsonElement item in e.EnumerateArray())
                        items.Add(TryRead(item, elem, null, depth, out object v) ? v : Default(elem));
                    if (t.IsArray)
                    {
                        Array array = Array.CreateInstance(elem, items.Count);
                        items.CopyTo(array, 0);
                        value = array;
                    }
                    else value = items;
                    return true;
                case JsonValueKind.Object:
                    if (!IsComposite(t) || depth >= MaxDepth) return false;
                    value = ReadObject(e, existing ?? Serialization.New(t), depth + 1);
                    return true;
                default:
                    return false;
            }
        }

        static object Default(Type t) { return t.IsValueType ? Activator.CreateInstance(t) : IsComposite(t) ? Serialization.New(t) : null; }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth < MaxDepth)
                foreach (FieldInfo f in Serialization.Fields(obj.GetType(), false))
                {
                    if (!Supported(f.FieldType)) continue;
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth);
                }
            w.WriteEndObject();
        }

        // Unity writes no nulls: a null string is "", a null list is [], a null object is a default one.
        static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (ElementType(t) != null)
            {
                w.WriteStartArray();
                if (v != null)
                    foreach (object item in (IEnumerable)v) WriteValue(w, item, ElementType(t), depth);
                w.WriteEndArray();
            }
            else WriteObject(w, v ?? Serialization.New(t), depth + 1);
        }
    }
}
