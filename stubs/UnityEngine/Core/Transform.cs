// Engine stand-in: the object tree (Transform) and UI rectangles (RectTransform).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        Transform mParent;
        readonly List<Transform> mChildren = new List<Transform>();
        Vector3 mLocalPosition = Vector3.zero;
        Quaternion mLocalRotation = Quaternion.identity;
        Vector3 mLocalScale = Vector3.one;

        internal List<Transform> Children { get { return mChildren; } }

        public override Transform transform { get { return this; } }
        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }
        /// <summary>
        /// Nothing in this stub ever sets hasChanged, so it stays false until a script assigns it,
        /// unlike Unity, which sets it to true whenever the transform changes.
        /// </summary>
        public bool hasChanged { get; set; }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
        public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = mLocalScale;
                for (Transform p = mParent; p != null; p = p.mParent)
                    s = new Vector3(s.x * p.mLocalScale.x, s.y * p.mLocalScale.y, s.z * p.mLocalScale.z);
                return s;
            }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 scaled = new Vector3(p.x * mLocalScale.x, p.y * mLocalScale.y, p.z * mLocalScale.z);
            Vector3 local = mLocalRotation * scaled + mLocalPosition;
            return mParent == null ? local : mParent.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = mParent == null ? p : mParent.InverseTransformPoint(p);
            Vector3 unrotated = Quaternion.Inverse(mLocalRotation) * (local - mLocalPosition);
            return new Vector3(Div(unrotated.x, mLocalScale.x), Div(unrotated.y, mLocalScale.y), Div(unrotated.z, mLocalScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }
        public void Rotate(float x, float y, float z) { mLocalRotation = mLocalRotation * Quaternion.Euler(x, y, z); }
        public void Translate(Vector3 translation) { position = position + rotation * translation; }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent || p == this) return;
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 world = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            if (mParent != null) mParent.mChildren.Remove(this);
            else Engine.RemoveRoot(go);
            mParent = p;
            if (p != null) p.mChildren.Add(this);
            else Engine.AddRoot(go);
            if (worldPositionStays)
            {
                position = world;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                mLocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (wasActive != nowActive) go.PropagateActive(nowActive);
        }

        /// <summary>Links a freshly built copy under a parent, without messages.</summary>
        internal void AttachTo(Transform p)
        {
            mParent = p;
            p.mChildren.Add(this);
        }

        internal void Detach()
        {
            if (mParent != null) mParent.mChildren.Remove(this);
            mParent = null;
        }

        internal void CopyTransformValues(Transform source)
        {
            mLocalPosition = source.mLocalPosition;
            mLocalRotation = source.mLocalRotation;
            mLocalScale = source.mLocalScale;
            if (this is RectTransform && source is RectTransform) ((RectTransform)this).CopyRect((RectTransform)source);
        }

        internal void ReplaceWith(Transform other)
        {
            other.CopyTransformValues(this);
            other.mParent = mParent;
            if (mParent != null) mParent.mChildren[mParent.mChildren.IndexOf(this)] = other;
            foreach (Transform child in mChildren) { child.mParent = other; other.mChildren.Add(child); }
            mChildren.Clear();
            mDestroyed = true;
        }

        /// <summary>
        /// A root always gives 0 here, and SetSiblingIndex leaves roots where they are, unlike
        /// Unity, which also orders the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return mParent == null ? 0 : mParent.mChildren.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (mParent == null) return;
            mParent.mChildren.Remove(this);
            mParent.mChildren.Insert(Math.Max(0, Math.Min(index, mParent.mChildren.Count)), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { if (mParent != null) SetSiblingIndex(mParent.mChildren.Count); }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.mParent) if (t == p) return true;
            return false;
        }

        public void DetachChildren()
        {
            foreach (Transform child in mChildren.ToArray()) child.SetParent(null);
        }

        /// <summary>Finds a child by a '/' separated path. Inside a placeholder tree a missing child is created.</summary>
        public Transform Find(string path)
        {
            // Inside a placeholder tree, each missing step of the path is created as a new child
            // instead of giving null, unlike Unity, whose Find returns null for a missing child.
            Transform found = FindExisting(path);
            if (found != null || !gameObject.mPlaceholder || string.IsNullOrEmpty(path)) return found;
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.FindChildNamed(part);
                if (next == null)
                {
                    GameObject child = new GameObject(part, true, false);
                    child.mPlaceholder = true;
                    child.mAsset = false;
                    child.transform.mParent = t;
                    t.mChildren.Add(child.transform);
                    child.WakeTree();
                    next = child.transform;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        internal Transform FindExisting(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.FindChildNamed(part);
                if (t == null) return null;
            }
            return t;
        }

        Transform FindChildNamed(string childName)
        {
            foreach (Transform c in mChildren)
                if (!c.mDestroyed && c.gameObject.name == childName) return c;
            return null;
        }

        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// This is the x and y of localPosition, with anchors and parent size ignored, unlike
        /// Unity, which measures it from the anchor reference point; rect and the offsets below
        /// also ignore anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
        }

        public Rect rect
        {
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y);
            else sizeDelta = new Vector2(sizeDelta.x, size);
        }

        /// <summary>
        /// The inset is ignored and only the size is set, unlike Unity, which also moves the
        /// rectangle that far from the given parent edge.
        /// </summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }

        internal void CopyRect(RectTransform source)
        {
            anchorMin = source.anchorMin;
            anchorMax = source.anchorMax;
            pivot = source.pivot;
            sizeDelta = source.sizeDelta;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored, the screen point is taken as a world point and true is always
            // returned, unlike Unity, which projects through the camera and can return false.
            Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local);
            return rect.rect.Contains(local);
        }
    }
}
