// Stands in for UnityEngine.Transform and RectTransform: the parent/children tree
// with sibling order, local position/rotation/scale and world values composed through the parents.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionValue, localScaleValue = Vector3.one;
        Quaternion localRotationValue = Quaternion.identity;

        public Vector3 localPosition { get => localPositionValue; set => localPositionValue = value; }
        public Quaternion localRotation { get => localRotationValue; set => localRotationValue = value; }
        public Vector3 localScale { get => localScaleValue; set => localScaleValue = value; }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent is null ? value : parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parent is null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent is null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales are multiplied axis by axis and rotation is ignored, so under a rotated parent
        /// with uneven scale this gives other values than Unity, whose lossyScale comes from the
        /// world matrix.
        /// </summary>
        public Vector3 lossyScale => parent is null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent is null ? local : parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (!(parent is null)) p = parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public Transform parent { get => parentValue; set => SetParent(value); }
        public Transform root { get { var t = this; while (!(t.parent is null)) t = t.parent; return t; } }
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws List's ArgumentOutOfRangeException here, where Unity throws
        /// a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public bool IsChildOf(Transform other) { for (var t = this; !(t is null); t = t.parent) if (t == other) return true; return false; }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => c.gameObject.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue || gameObject.destroyed) return;
            if (!(p is null) && p.IsChildOf(this)) { Debug.LogError("Cannot make a transform a child of itself or of its children."); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Siblings().Remove(this);
            parentValue = p is null || p.destroyed ? null : p;
            Siblings().Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = parent is null ? Vector3.one : parent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            gameObject.Refresh();
        }

        // Roots keep their order in the host's list of roots; an asset's root is in no list.
        internal List<Transform> Siblings() => parentValue?.children ?? (gameObject.isAsset ? new List<Transform>() : EngineHost.roots);

        public int GetSiblingIndex() => Siblings().IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            var list = Siblings();
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        internal void CopyLocal(Transform from)
        {
            localPositionValue = from.localPositionValue;
            localRotationValue = from.localRotationValue;
            localScaleValue = from.localScaleValue;
            if (this is RectTransform r && from is RectTransform f)
            { r.anchorMin = f.anchorMin; r.anchorMax = f.anchorMax; r.sizeDelta = f.sizeDelta; }
        }

        // AddComponent<RectTransform>() on a plain Transform replaces it in place.
        internal RectTransform ToRect()
        {
            var r = new RectTransform { gameObject = gameObject, parentValue = parentValue };
            r.CopyLocal(this);
            r.children.AddRange(children);
            foreach (var c in children) c.parentValue = r;
            var list = Siblings();
            var i = list.IndexOf(this);
            if (i >= 0) list[i] = r;
            gameObject.components[gameObject.components.IndexOf(this)] = r;
            return r;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);

        // Taken as the local position's x and y (anchors at the parent's pivot).
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }
}
