// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in the file Engine.prefsPath names, JsonUtility,
// Debug (to the standard streams) and Application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        internal static void Unload() { values = null; loadedFrom = null; }

        // Each value is stored as {"s": text}, {"i": int} or {"f": float}.
        static Dictionary<string, object> Values()
        {
            if (values != null && loadedFrom == Engine.prefsPath) return values;
            values = new Dictionary<string, object>();
            loadedFrom = Engine.prefsPath;
            if (loadedFrom != null && File.Exists(loadedFrom))
                foreach (var p in JsonNode.Parse(File.ReadAllText(loadedFrom)).AsObject())
                    foreach (var v in p.Value.AsObject())
                        values[p.Key] = v.Key == "s" ? v.Value.GetValue<string>() : v.Key == "i" ? (object)v.Value.GetValue<int>() : v.Value.GetValue<float>();
            return values;
        }

        static void Set(string key, object value)
        {
            Values()[key] = value;
            if (Engine.prefsPath == null) return;
            var root = new JsonObject();
            foreach (var p in values)
                root[p.Key] = new JsonObject { [p.Value is string ? "s" : p.Value is int ? "i" : "f"] = JsonValue.Create(p.Value) };
            // Every Set rewrites the whole file at once. Unity keeps changes in memory until Save
            // is called or the application quits.
            File.WriteAllText(Engine.prefsPath, root.ToJsonString());
        }

        static T Get<T>(string key, T defaultValue) => Values().TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public static bool HasKey(string key) => Values().ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void DeleteAll()
        {
            Values().Clear();
            if (Engine.prefsPath != null && File.Exists(Engine.prefsPath)) File.Delete(Engine.prefsPath);
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream)) Serialization.Write(w, obj, obj.GetType());
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            object o = Serialization.New(typeof(T));
            Serialization.Defaults(o);
            using var doc = JsonDocument.Parse(json);
            Serialization.Read(o, doc.RootElement);
            return (T)o;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;
    }
}
