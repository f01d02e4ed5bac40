// Stand-in for the Unity engine (UnityEngine): Transform hierarchy, RectTransform and the Space enum.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentField is null ? m_LocalPosition : parentField.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentField is null ? value : parentField.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentField is null ? m_LocalRotation : parentField.rotation * m_LocalRotation;
            set => m_LocalRotation = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// The world scale is the component-wise product of the local scales and ignores the
        /// parents' rotations. In Unity, lossyScale comes from the whole world matrix, so it
        /// differs under rotated parents.
        /// </summary>
        public Vector3 lossyScale => parentField is null ? m_LocalScale : Mul(parentField.lossyScale, m_LocalScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));

        public Vector3 TransformPoint(Vector3 p)
        {
            p = m_LocalPosition + m_LocalRotation * Mul(m_LocalScale, p);
            return parentField is null ? p : parentField.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentField is not null) p = parentField.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public Transform parent { get => parentField; set => SetParent(value); }
        public Transform root => parentField is null ? this : parentField.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t is not null; t = t.parentField) if (t == p) return true;
            return false;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentField)) return;
            if (p is not null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform to its own child."); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_LocalScale = p is null ? scale : Div(scale, p.lossyScale);
            }
            Engine.ActiveChanged(gameObject, was);
        }
        public void SetAsLastSibling()
        {
            // A transform with no parent keeps its order here. Unity moves a root object to the
            // end of its scene's root list.
            if (parentField is null) return;
            parentField.children.Remove(this);
            parentField.children.Add(this);
        }
        public void DetachChildren()
        {
            foreach (var c in children.ToArray()) c.SetParent(null);
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => Apply(Quaternion.Euler(eulers), relativeTo);
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Apply(Quaternion.Euler(new Vector3(x, y, z)), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Apply(Quaternion.AngleAxis(angle, axis), relativeTo);
        void Apply(Quaternion q, Space relativeTo)
        {
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
        }
    }

    // anchoredPosition is the pivot's offset from the anchor reference point in the parent's rect; the
    // localPosition stays the stored value, and rect changes keep the descendants' anchoredPositions.
    public sealed class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100, 100);

        public Vector2 anchorMin { get => m_AnchorMin; set => Keep(() => m_AnchorMin = value); }
        public Vector2 anchorMax { get => m_AnchorMax; set => Keep(() => m_AnchorMax = value); }
        public Vector2 pivot { get => m_Pivot; set => Keep(() => m_Pivot = value); }
        public Vector2 sizeDelta { get => m_SizeDelta; set => Keep(() => m_SizeDelta = value); }

        // The parent's rect in its local space: x, y (min corner), width, height.
        (float x, float y, float w, float h) ParentRect()
        {
            if (parentField is not RectTransform p) return (0, 0, 0, 0);
            var r = p.Size();
            return (-p.m_Pivot.x * r.w, -p.m_Pivot.y * r.h, r.w, r.h);
        }
        (float w, float h) Size()
        {
            var p = ParentRect();
            return (p.w * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.h * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }
        public Rect rect
        {
            get { var s = Size(); return new Rect(-m_Pivot.x * s.w, -m_Pivot.y * s.h, s.w, s.h); }
        }
        Vector2 AnchorReference()
        {
            var p = ParentRect();
            return new Vector2(p.x + p.w * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                               p.y + p.h * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        }
        public Vector2 anchoredPosition
        {
            get { var a = AnchorReference(); return new Vector2(m_LocalPosition.x - a.x, m_LocalPosition.y - a.y); }
            set { var a = AnchorReference(); m_LocalPosition = new Vector3(a.x + value.x, a.y + value.y, m_LocalPosition.z); }
        }

        void Keep(Action change)
        {
            var all = GetComponentsInChildren<RectTransform>(true);
            var kept = Array.ConvertAll(all, r => r.anchoredPosition);
            change();
            for (int i = 0; i < all.Length; i++) all[i].anchoredPosition = kept[i];
        }
    }
}
