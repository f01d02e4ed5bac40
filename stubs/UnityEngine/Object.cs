// Stand-in for the Unity engine (UnityEngine): Object with Unity's null semantics, Instantiate, Destroy and
// FindObjectOfType; ScriptableObject; TextAsset.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public string name
        {
            get => this is Component c && c.gameObject is not null ? c.gameObject.name : _name;
            set { if (this is Component c && c.gameObject is not null) c.gameObject.name = value; else _name = value; }
        }

        // A destroyed object (or a null reference) is false and equals null, as in Unity.
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Copy(original, null);
        public static Object Instantiate(Object original, Transform parent) => Copy(original, parent);
        public static T Instantiate<T>(T original) where T : Object => (T)Copy(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Copy(original, parent);

        static Object Copy(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root is null)
            {
                var clone = (Object)Serialization.New(original.GetType());
                Serialization.CopyFields(original, clone, o => o);
                clone.name = original.name + "(Clone)";
                return clone;
            }
            var map = new Dictionary<Object, Object>();
            Engine.Build(() =>
            {
                var copy = CopyTree(root, parent, map);
                copy.name = root.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component c) Serialization.CopyFields(c, pair.Value, o => o is not null && map.TryGetValue(o, out var m) ? m : o);
                if (parent is null && root.transform.parent is not null)
                {
                    copy.transform.position = root.transform.position;
                    copy.transform.rotation = root.transform.rotation;
                }
            });
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.activeSelfField = src.activeSelfField;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.SetParent(parent, false);
            foreach (var c in src.components.Skip(1)) map[c] = go.Attach((Component)Serialization.New(c.GetType()));
            foreach (var child in src.transform.children.ToArray()) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!obj) return;
            if ((obj as GameObject ?? (obj as Component)?.gameObject)?.isAsset == true) { Debug.LogError("Destroying assets is not permitted."); return; }
            Engine.destroys.Add((obj, Engine.now + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in g.components) c.destroyed = true;
                g.transform.parent?.children.Remove(g.transform);
                g.destroyed = true;
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else
            {
                o.destroyed = true;
                if (o is Component c) c.gameObject.components.Remove(c);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // The flag is set on the root of the object's hierarchy even when the object is a
            // child; Unity applies DontDestroyOnLoad only to root GameObjects, or components on
            // them, and only logs a warning for a child.
            if (go is not null) go.transform.root.gameObject.keep = true;
        }

        // Components on active objects of the loaded scenes only (never prefabs/assets).
        internal static IEnumerable<Object> SceneObjects()
        {
            foreach (var go in Engine.objects.ToArray())
            {
                if (!go || go.isAsset || !go.activeInHierarchy) continue;
                yield return go;
                foreach (var c in go.components.ToArray()) if (c) yield return c;
            }
        }

        public static T FindObjectOfType<T>() where T : Object => SceneObjects().OfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => SceneObjects().FirstOrDefault(type.IsInstanceOfType);
        public static T[] FindObjectsOfType<T>() where T : Object => SceneObjects().OfType<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Serialization.New(type);
            Serialization.Defaults(so);
            return so;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; internal set; } = "";
    }
}
