/*
 * Stand-in of Unity's Transform: the hierarchy, local and world position, rotation and scale
 * (setting parent keeps the world values), Find/FindChild by path, GetChild, childCount,
 * enumeration of the children, LookAt.
 */
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> mChildren = new List<Transform>();
        private Transform mParent;
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (!worldPositionStays) { SetParentLocal(newParent); return; }
            Vector3 p = position;
            Quaternion r = rotation;
            Vector3 s = lossyScale;
            SetParentLocal(newParent);
            position = p;
            rotation = r;
            Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
            localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
        }
        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        internal void SetParentLocal(Transform newParent)
        {
            if (ReferenceEquals(mParent, newParent)) return;
            if (!ReferenceEquals(mParent, null)) mParent.mChildren.Remove(this);
            mParent = ReferenceEquals(newParent, null) ? null : newParent;
            if (mParent != null) mParent.mChildren.Add(this);
        }

        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 lossyScale
        {
            get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
            return mParent == null ? v : mParent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = mParent == null ? p : mParent.InverseTransformPoint(p);
            return Unscale(Quaternion.Inverse(localRotation) * (v - localPosition));
        }

        public Vector3 InverseTransformDirection(Vector3 d)
        {
            Vector3 v = mParent == null ? d : mParent.InverseTransformDirection(d);
            return Unscale(Quaternion.Inverse(localRotation) * v);
        }

        private Vector3 Unscale(Vector3 v) { return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z)); }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            rotation = Quaternion.LookRotation(worldPosition - position, worldUp);
        }
        public void LookAt(Transform target) { LookAt(target.position); }

        public int childCount { get { return mChildren.Count; } }
        public int GetChildCount() { return mChildren.Count; }
        public Transform GetChild(int index) { return mChildren[index]; }

        /// <summary>A child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in current.mChildren)
                {
                    if (!IsNull(c) && c.name == part) { next = c; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }
        public Transform FindChild(string name) { return Find(name); }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.mParent) if (ReferenceEquals(t, p)) return true;
            return false;
        }

        internal bool PathEndsWith(string path)
        {
            string[] parts = path.Split('/');
            Transform t = this;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.name != parts[i]) return false;
                t = t.mParent;
            }
            return true;
        }

        internal string Path() { return mParent == null ? name : mParent.Path() + "/" + name; }

        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
    }
}
