// Stand-in for the Unity engine (UnityEngine): GameObject with its components, activation and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true, isAsset, keep;
        Transform _transform;
        public int layer;
        /// <summary>
        /// Tag and layer are plain fields here, so any string or number is kept as given; in Unity,
        /// setting a tag that is not defined throws, and setting a layer outside 0 to 31 logs an
        /// error instead.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = (Transform)Attach(new Transform());
            Engine.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy => activeSelfField && (_transform.parent is null || _transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            Engine.ActiveChanged(this, was);
        }

        internal Component Attach(Component c)
        {
            c.gameObjectField = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.Created(mb);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return ToRect();
            if (type == typeof(Transform)) return _transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (t != null && GetComponent(t) is null) AddComponent(t);
            var c = (Component)Serialization.New(type);
            Serialization.Defaults(c);
            return Attach(c);
        }

        // A RectTransform replaces the Transform, keeping its place in the hierarchy.
        RectTransform ToRect()
        {
            if (_transform is RectTransform r) return r;
            var old = _transform;
            r = new RectTransform { gameObjectField = this, m_LocalPosition = old.m_LocalPosition, m_LocalRotation = old.m_LocalRotation, m_LocalScale = old.m_LocalScale };
            r.parentField = old.parentField;
            if (r.parentField is not null) r.parentField.children[r.parentField.children.IndexOf(old)] = r;
            r.children.AddRange(old.children);
            foreach (var c in r.children) c.parentField = r;
            components[0] = _transform = r;
            old.destroyed = true;
            return r;
        }

        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        // The object searched from counts whatever its state; below it, inactive children only when asked.
        IEnumerable<GameObject> Tree(bool includeInactive, bool root = true)
        {
            if (!root && !includeInactive && !activeSelfField) yield break;
            yield return this;
            foreach (var child in _transform.children.ToArray())
                foreach (var g in child.gameObject.Tree(includeInactive, false)) yield return g;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        /// <summary>
        /// This walk checks every ancestor, whether active or not; Unity's GetComponentInParent
        /// with its default arguments skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t is not null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public void SendMessage(string methodName)
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) if (c is MonoBehaviour mb && mb) Engine.Call(mb, methodName);
        }
    }
}
