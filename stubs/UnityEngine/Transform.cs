// Stands in for UnityEngine.Transform: the hierarchy with local and world positions, rotations and scales.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;
        Transform _parent;
        readonly List<Transform> _children = new List<Transform>();

        internal Transform() { }

        internal List<Transform> ChildList { get { return _children; } }

        internal void CopyLocalFrom(Transform t)
        {
            _localPosition = t._localPosition; _localRotation = t._localRotation; _localScale = t._localScale;
        }

        // joins a parent without keeping the world position and without activation messages (used while cloning)
        internal void AttachTo(Transform parent)
        {
            _parent = parent;
            parent._children.Add(this);
        }

        internal void Detach()
        {
            if (_parent != null) _parent._children.Remove(this);
            _parent = null;
        }

        // Hierarchy -----------------------------------------------------------------------------

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }

        /// <summary>
        /// Internal here, unlike Unity's public SetParent, so code outside this assembly can only
        /// use the parent setter, which always keeps the world position.
        /// </summary>
        internal void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == _parent) return;
            for (Transform p = parent; p != null; p = p._parent) if (p == this) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            Detach();
            if (parent != null) AttachTo(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (was != gameObject.activeInHierarchy) EngineHost.ActiveChanged(gameObject, !was);
        }

        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }

        // a child by name, or a path "A/B" below this transform
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t._children)
                    if (child.name == part) { next = child; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name) { return Find(name); }

        // Local values --------------------------------------------------------------------------

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = Quaternion.Normalize(value); } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        // World values --------------------------------------------------------------------------

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        /// <summary>
        /// Multiplies scales axis by axis and ignores rotations, so under a rotated parent with
        /// uneven scale this differs from Unity, whose lossyScale comes from the world matrix.
        /// </summary>
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (_parent != null) point = _parent.InverseTransformPoint(point);
            Vector3 v = Quaternion.Inverse(_localRotation) * (point - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void LookAt(Transform target) { LookAt(target.position); }

        // Turns the forward axis to the point (up stays world up).
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, Vector3.up);
        }
    }
}
