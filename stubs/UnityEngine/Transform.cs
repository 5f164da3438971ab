// Stand-in for Unity's engine: Transform and RectTransform (see Object.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Place of a GameObject in the tree: parent, ordered children, local position, rotation and scale.</summary>
    public class Transform : Component
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        internal Vector3 lossyScale { get { return parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale); } }

        public Vector3 position
        {
            get { return parentT == null ? m_LocalPosition : parentT.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? m_LocalRotation : Quaternion.Mul(parentT.rotation, m_LocalRotation); }
            set { m_LocalRotation = parentT == null ? value : Quaternion.Mul(Quaternion.Inverse(parentT.rotation), value); }
        }

        internal Vector3 TransformPoint(Vector3 p) { return position + Quaternion.Rotate(rotation, Vector3.Scale(lossyScale, p)); }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, v = Quaternion.Rotate(Quaternion.Inverse(rotation), p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public Vector3 forward { get { return Quaternion.Rotate(rotation, Vector3.forward); } }
        public Vector3 right { get { return Quaternion.Rotate(rotation, new Vector3(1, 0, 0)); } }
        public Vector3 up { get { return Quaternion.Rotate(rotation, Vector3.up); } }

        public void Rotate(Vector3 axis, float angle) { m_LocalRotation = Quaternion.Mul(m_LocalRotation, Quaternion.AngleAxis(angle, axis)); }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }

        /// <summary>Moves under a new parent (null: a root), last among its children; worldPositionStays keeps the world pose.</summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentT)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (parentT != null) parentT.children.Remove(this);
            parentT = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            gameObject.Refresh();
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index outside the children throws List's ArgumentOutOfRangeException in this stub,
        /// where Unity throws a UnityException saying the transform child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>A child by name, or a path "a/b" of names, one level of direct children per step (inactive ones too).</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        [Obsolete("FindChild has been deprecated. Use Find instead")]
        public Transform FindChild(string n) { return Find(n); }

        /// <summary>AddComponent&lt;RectTransform&gt; and UI components turn the plain Transform into a RectTransform.</summary>
        internal void BecomeRect()
        {
            var rt = new RectTransform { go = go, parentT = parentT, children = children, m_LocalPosition = m_LocalPosition, m_LocalRotation = m_LocalRotation, m_LocalScale = m_LocalScale };
            go.components[0] = rt;
            if (parentT != null) parentT.children[parentT.children.IndexOf(this)] = rt;
            foreach (Transform c in children) c.parentT = rt;
            destroyed = true;
        }
    }

    /// <summary>The Transform of UI objects: anchors, pivot, size and position relative to the anchors.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition;
        Vector2 m_SizeDelta = new Vector2(100, 100);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        Vector2 ParentSize { get { return parentT is RectTransform p ? p.rect.size : new Vector2(0, 0); } }

        /// <summary>Size = sizeDelta plus the part of the parent's size spanned by the anchors; origin at the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = m_SizeDelta.x + ps.x * (m_AnchorMax.x - m_AnchorMin.x), h = m_SizeDelta.y + ps.y * (m_AnchorMax.y - m_AnchorMin.y);
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            if (axis == Axis.Horizontal) m_SizeDelta.x = size - ps.x * (m_AnchorMax.x - m_AnchorMin.x);
            else m_SizeDelta.y = size - ps.y * (m_AnchorMax.y - m_AnchorMin.y);
        }
    }
}
