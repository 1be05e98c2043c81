// Stand-in for the Unity engine's JsonUtility: Unity's field rules, with the JSON text work done by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            var ms = new MemoryStream();
            var opts = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var w = new Utf8JsonWriter(ms, opts))
            {
                if (IsComposite(obj.GetType()) || obj is Object)
                {
                    WriteObject(w, obj, obj.GetType(), 0);
                }
                else
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                }
            }
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }


        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return;
            }
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind == JsonValueKind.Object)
                {
                    Overwrite(doc.RootElement, objectToOverwrite, objectToOverwrite.GetType(), 0);
                }
            }
        }

        static bool IsComposite(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.IsAbstract || t.IsInterface || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return false;
            }
            return t.Namespace == "UnityEngine" ? t.IsValueType : t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.");
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        static bool Supported(Type t)
        {
            if (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            Type e = ElementType(t);
            if (e != null)
            {
                return ElementType(e) == null && Supported(e);
            }
            return IsComposite(t);
        }

        static List<FieldInfo> Fields(Type type)
        {
            if (cache.TryGetValue(type, out var list))
            {
                return list;
            }
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t.Namespace != "UnityEngine"; t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            if (type.Namespace == "UnityEngine" && type.IsValueType)
            {
                chain.Add(type);
            }
            list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (shown && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Supported(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
            }
            cache[type] = list;
            return list;
        }

        static void WriteObject(Utf8JsonWriter w, object o, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth < 10)
            {
                foreach (FieldInfo f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(o), f.FieldType, depth + 1);
                }
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object v, Type type, int depth)
        {
            if (type == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
            }
            else if (type == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    d = 0;
                }
                if (type == typeof(float))
                {
                    w.WriteNumberValue((float)d);
                }
                else
                {
                    w.WriteNumberValue(d);
                }
            }
            else if (type == typeof(ulong))
            {
                w.WriteNumberValue((ulong)v);
            }
            else if (type.IsPrimitive || type.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", v is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (ElementType(type) is Type e)
            {
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (object item in (IEnumerable)v)
                    {
                        WriteValue(w, item, e, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                WriteObject(w, v ?? Activator.CreateInstance(type, true), type, depth);
            }
        }

        static void Overwrite(JsonElement e, object target, Type type, int depth)
        {
            if (depth >= 10)
            {
                return;
            }
            foreach (FieldInfo f in Fields(type))
            {
                if (e.TryGetProperty(f.Name, out JsonElement p))
                {
                    f.SetValue(target, Read(p, f.FieldType, f.GetValue(target), depth + 1));
                }
            }
        }

        static object Read(JsonElement p, Type type, object existing, int depth)
        {
            JsonValueKind k = p.ValueKind;
            if (type == typeof(string))
            {
                return k == JsonValueKind.String ? p.GetString() : k == JsonValueKind.Null ? existing : p.GetRawText();
            }
            if (type == typeof(bool))
            {
                return k == JsonValueKind.True || k == JsonValueKind.False ? p.GetBoolean() : k == JsonValueKind.Number ? p.GetDouble() != 0 : existing;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                if (k != JsonValueKind.Number)
                {
                    return type.IsEnum && k == JsonValueKind.String && Enum.TryParse(type, p.GetString(), out object ev) ? ev : existing;
                }
                if (type == typeof(float) || type == typeof(double))
                {
                    return Convert.ChangeType(p.GetDouble(), type);
                }
                long n = p.TryGetInt64(out long l) ? l : (long)p.GetDouble();
                return type.IsEnum ? Enum.ToObject(type, n) : type == typeof(char) ? (char)n : Convert.ChangeType(n, type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (k == JsonValueKind.Object && p.TryGetProperty("instanceID", out JsonElement id) && id.TryGetInt32(out int i))
                {
                    Object o = Object.FromId(i);
                    return type.IsInstanceOfType(o) ? o : null;
                }
                return null;
            }
            if (ElementType(type) is Type et)
            {
                if (k != JsonValueKind.Array)
                {
                    return existing;
                }
                var items = new List<object>();
                foreach (JsonElement item in p.EnumerateArray())
                {
                    items.Add(Read(item, et, et.IsValueType ? Activator.CreateInstance(et) : null, depth));
                }
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(et, items.Count);
                    for (int j = 0; j < items.Count; j++)
                    {
                        a.SetValue(items[j], j);
                    }
                    return a;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                {
                    list.Add(item);
                }
                return list;
            }
            if (k != JsonValueKind.Object)
            {
                return existing;
            }
            object target = existing ?? Activator.CreateInstance(type, true);
            Overwrite(p, target, type, depth);
            return target;
        }
    }
}
