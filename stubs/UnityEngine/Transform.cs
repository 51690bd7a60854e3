// Stand-in for the Unity engine (not Unity's code): Transform and RectTransform, the hierarchy with local
// and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parent_; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parent_ != null) t = t.parent_; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
        public Transform Find(string n)
        {
            // Only direct children are compared by exact name, where Unity's Find also accepts a
            // slash-separated path such as "a/b".
            foreach (var c in children) if (c.name == n) return c;
            return null;
        }
        /// <summary>
        /// Unity gives a root object its index among the scene's root objects, but this stub always
        /// returns 0 for a root.
        /// </summary>
        public int GetSiblingIndex() { return parent_ == null ? 0 : parent_.children.IndexOf(this); }
        public void SetAsLastSibling() { if (parent_ != null) { parent_.children.Remove(this); parent_.children.Add(this); } }
        public void SetAsFirstSibling() { if (parent_ != null) { parent_.children.Remove(this); parent_.children.Insert(0, this); } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parent_) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parent_ != null) parent_.children.Remove(this);
            parent_ = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) EngineLoop.HierarchyActivation(gameObject, nowActive);
        }
        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Vector3 position
        {
            get { return parent_ == null ? localPosition : parent_.TransformPoint(localPosition); }
            set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parent_ == null ? localRotation : Q.Mul(parent_.rotation, localRotation); }
            set { localRotation = parent_ == null ? value : Q.Mul(Q.Inverse(parent_.rotation), value); }
        }
        public Vector3 localEulerAngles
        {
            get { return Q.ToEuler(localRotation); }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }
        public Vector3 eulerAngles
        {
            get { return Q.ToEuler(rotation); }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = localScale;
                for (var t = parent_; t != null; t = t.parent_) s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (var t = this; t != null; t = t.parent_)
                p = Q.Rotate(t.localRotation, new Vector3(p.x * t.localScale.x, p.y * t.localScale.y, p.z * t.localScale.z)) + t.localPosition;
            return p;
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var chain = new List<Transform>();
            for (var t = this; t != null; t = t.parent_) chain.Insert(0, t);
            foreach (var t in chain)
            {
                p = Q.Rotate(Q.Inverse(t.localRotation), p - t.localPosition);
                p = new Vector3(Div(p.x, t.localScale.x), Div(p.y, t.localScale.y), Div(p.z, t.localScale.z));
            }
            return p;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition
        {
            // In this stub anchoredPosition is just localPosition's x and y, since there are no
            // anchors. In Unity it is measured from the anchor reference point, so the two match
            // only when the anchors sit at the parent's pivot.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }

    static class Q
    {
        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        internal static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), Inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
        internal static Vector3 ToEuler(Quaternion q)
        {
            const float deg = 180f / (float)Math.PI;
            float sx = Math.Max(-1f, Math.Min(1f, 2 * (q.w * q.x - q.y * q.z)));
            float x = (float)Math.Asin(sx);
            float y = (float)Math.Atan2(2 * (q.w * q.y + q.x * q.z), 1 - 2 * (q.x * q.x + q.y * q.y));
            float z = (float)Math.Atan2(2 * (q.w * q.z + q.x * q.y), 1 - 2 * (q.x * q.x + q.z * q.z));
            return new Vector3(Wrap(x * deg), Wrap(y * deg), Wrap(z * deg));
        }
        static float Wrap(float a) { a %= 360f; if (a < 0) a += 360f; if (a > 359.9995f) a = 0; return a; }
    }
}
