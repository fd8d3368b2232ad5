// Stand-in for Unity's engine (UnityEngine): Transform, the hierarchy and each object's local and world pose.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT is null ? this : parentT.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => parentT is null ? localPos : parentT.TransformPoint(localPos);
            set => localPos = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Scales axis by axis and ignores rotation. Under a rotated parent with uneven scale this
        /// differs from Unity, which reads lossyScale from the world matrix.
        /// </summary>
        public Vector3 lossyScale => parentT is null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
            return parentT is null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parentT is null ? p : parentT.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRot) * (v - localPos);
            return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p is null || p.destroyed) p = null;
            for (var t = p; !(t is null); t = t.parentT)
                if (t == (object)this) { Debug.LogError("Can't parent " + name + " to its own child"); return; }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = p is null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) { if (nowActive) Loop.Wake(gameObject); else Loop.Sleep(gameObject); }
        }
    }
}
