// Stand-in for the Unity engine (UnityEngine): Resources, reading assets from JSON files under the output's
// Resources folder ("$type" names the class, other keys set its serialized fields) and the host's registered assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static Dictionary<string, string> json, text;
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static void ClearCache() { json = text = null; cache.Clear(); texts.Clear(); }

        static void Index()
        {
            if (json != null) return;
            json = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            text = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root)) return;
            foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                var key = Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/');
                var ext = Path.GetExtension(f).ToLowerInvariant();
                if (ext == ".json") json[key] = f;
                else if (ext == ".txt") text[key] = f;
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            if (Engine.assets.TryGetValue(path, out var asset)) return Fit(asset, systemTypeInstance);
            Index();
            if (systemTypeInstance == typeof(TextAsset)) return Text(path);
            if (!cache.TryGetValue(path, out asset))
            {
                if (!json.TryGetValue(path, out var file)) return systemTypeInstance == typeof(Object) ? Text(path) : null;
                using var doc = JsonDocument.Parse(File.ReadAllText(file));
                var root = doc.RootElement;
                if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("$type", out var typeName)) return Fit(Text(path), systemTypeInstance);
                var type = FindType(typeName.GetString());
                if (type == null) { Debug.LogError("Unknown $type '" + typeName.GetString() + "' in " + file); return null; }
                cache[path] = asset = (Object)Serialization.New(type);
                Serialization.Defaults(asset);
                Serialization.Read(asset, root);
                asset.name = Path.GetFileNameWithoutExtension(file);
            }
            return Fit(asset, systemTypeInstance);
        }

        // Every asset under the folder (recursively) of that type, sorted by path.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            Index();
            var prefix = path.Replace('\\', '/').Trim('/') + "/";
            // Only .json files and registered assets are listed, so a file found only as .txt is
            // never returned, even for TextAsset. Unity's LoadAll would include such text assets.
            return json.Keys.Concat(Engine.assets.Keys).Where(k => prefix == "/" || k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(k => k, StringComparer.Ordinal)
                .Select(k => Load(k, systemTypeInstance)).Where(o => o).ToArray();
        }

        static Object Fit(Object asset, Type type) =>
            type.IsInstanceOfType(asset) ? asset : asset is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;

        static TextAsset Text(string path)
        {
            if (texts.TryGetValue(path, out var t)) return t;
            if (!json.TryGetValue(path, out var file) && !text.TryGetValue(path, out file)) return null;
            return texts[path] = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                t = all.FirstOrDefault(x => x != null && x.Name == name && typeof(Object).IsAssignableFrom(x));
                if (t != null) return types[name] = t;
            }
            return null;
        }
    }
}
