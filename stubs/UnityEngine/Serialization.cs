// Stand-in for the Unity engine (UnityEngine): which fields Unity serializes, the defaults it gives them, the
// copy Instantiate makes, and reading/writing those fields as JSON (assets and JsonUtility).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();

        internal static object New(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        static Type Element(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
        static bool IsPlainClass(Type t) => !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !IsList(t);

        static bool Serializable(Type t, bool element = false)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray ? t.GetArrayRank() == 1 : IsList(t)) return !element && Serializable(Element(t), true);
            if (t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0;
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System");
        }

        // Public or [SerializeField] instance fields of serializable types, inherited ones first.
        internal static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var result)) return result;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)));
            return fields[type] = list.ToArray();
        }

        // As when Unity loads an object: serialized arrays and lists are never null, [Serializable] classes exist.
        internal static void Defaults(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in Fields(o.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(o);
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || IsPlainClass(t)) v = New(t);
                    else continue;
                    f.SetValue(o, v);
                }
                if (IsPlainClass(t)) Defaults(v, depth + 1);
            }
        }

        // Serialized fields copied deep, UnityEngine.Object references passed through remap.
        internal static void CopyFields(object src, object dst, Func<Object, Object> remap)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, Clone(f.GetValue(src), f.FieldType, remap));
            Defaults(dst);
        }

        static object Clone(object v, Type t, Func<Object, Object> remap)
        {
            if (v == null) return null;
            if (v is Object o) return remap(o);
            if (t.IsArray || IsList(t))
            {
                var e = Element(t);
                var items = ((IList)v).Cast<object>().Select(x => Clone(x, e, remap)).ToList();
                return Collection(t, items);
            }
            if (!IsPlainClass(t)) return v;
            var copy = New(t);
            CopyFields(v, copy, remap);
            return copy;
        }

        static object Collection(Type t, List<object> items)
        {
            var e = Element(t);
            IList c = t.IsArray ? Array.CreateInstance(e, items.Count) : (IList)New(t);
            for (int i = 0; i < items.Count; i++) if (t.IsArray) c[i] = items[i]; else c.Add(items[i]);
            return c;
        }

        // JSON values into serialized fields; a UnityEngine.Object field holds a Resources path.
        internal static void Read(object target, JsonElement json)
        {
            var type = target.GetType();
            var all = Fields(type);
            foreach (var p in json.EnumerateObject())
            {
                if (p.Name == "$type") continue;
                var f = all.LastOrDefault(x => x.Name == p.Name);
                if (f != null) { f.SetValue(target, Value(p.Value, f.FieldType)); continue; }
                // A key with no matching serialized field falls back to a public writable property
                // of that name. Unity's serializer only fills fields.
                var prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite) prop.SetValue(target, Value(p.Value, prop.PropertyType));
                else Debug.LogError(type.Name + " has no serialized field '" + p.Name + "'");
            }
        }

        static object Value(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
            if (t.IsPrimitive) return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? double.Parse(e.GetString(), CultureInfo.InvariantCulture) : e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t))
            {
                var path = e.GetString();
                if (string.IsNullOrEmpty(path)) return null;
                var asset = typeof(Component).IsAssignableFrom(t) ? (Resources.Load(path, typeof(GameObject)) as GameObject)?.GetComponent(t) : Resources.Load(path, t);
                if (!asset) Debug.LogError("Missing asset '" + path + "' (" + t.Name + ")");
                return asset;
            }
            if (t.IsArray || IsList(t)) return Collection(t, e.EnumerateArray().Select(x => Value(x, Element(t))).ToList());
            var o = New(t);
            if (!t.IsValueType) Defaults(o);
            Read(o, e);
            return o;
        }

        internal static void Write(Utf8JsonWriter w, object v, Type t)
        {
            if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t.IsEnum) w.WriteNumberValue(Convert.ToInt64(v));
            else if (v is float fl) w.WriteNumberValue(fl);
            else if (v is double db) w.WriteNumberValue(db);
            else if (t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else if (typeof(Object).IsAssignableFrom(t)) w.WriteNullValue();
            else if (t.IsArray || IsList(t))
            {
                w.WriteStartArray();
                foreach (var x in (IEnumerable)v ?? Array.Empty<object>()) Write(w, x, Element(t));
                w.WriteEndArray();
            }
            else
            {
                w.WriteStartObject();
                if (v != null)
                    foreach (var f in Fields(t)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), f.FieldType); }
                w.WriteEndObject();
            }
        }
    }
}
