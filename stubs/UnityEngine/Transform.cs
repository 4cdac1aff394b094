// Stand-in for Unity's Transform, RectTransform and RectTransformUtility (hierarchy and 3D placement).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Position, rotation, scale and place in the hierarchy of a GameObject.</summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Transform parent => m_parent;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        /// <summary>The local position, rotation and scale are kept (every caller passes worldPositionStays = false).</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            SetParentInternal(p);
            EngineLoop.RefreshActive(m_gameObject);
        }

        internal void SetParentInternal(Transform p)
        {
            if (p == m_parent) return;
            for (Transform t = p; t != null; t = t.m_parent)
                if (t == this) throw new InvalidOperationException("A transform cannot be parented to itself or a child.");
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
        }

        private static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public int GetSiblingIndex() => m_parent != null ? m_parent.m_children.IndexOf(this) : EngineLoop.RootIndex(m_gameObject);

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            var list = m_parent.m_children;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Vector3 localPosition
        {
            get => m_localPosition;
            set => m_localPosition = value;
        }

        public Vector3 localScale
        {
            get => m_localScale;
            set => m_localScale = value;
        }

        public Vector3 position
        {
            get => m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition;
            set => m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation => m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation;

        public Vector3 eulerAngles => rotation.eulerAngles;

        /// <summary>World scale as the product of the local scales (rotation skew ignored).</summary>
        public Vector3 lossyScale => m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale;

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.m_parent)
                p = t.m_localRotation * Vector3.Scale(t.m_localScale, p) + t.m_localPosition;
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
        }

        /// <summary>Rotates about the object's own axes.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
            => m_localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);

        internal void CopyLocalFrom(Transform src)
        {
            m_localPosition = src.m_localPosition;
            m_localRotation = src.m_localRotation;
            m_localScale = src.m_localScale;
        }
    }

    /// <summary>
    /// A transform with a 2D rectangle. There is no layout pass: anchoredPosition is the local
    /// position's x and y. Instantiate copies sizeDelta as a serialized field.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_localPosition.x, m_localPosition.y);
            set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Screen point to the rect's local plane. Screen space is the canvas' world space (an
        /// overlay canvas, one unit per pixel), whatever the camera.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }
    }
}
