// Stand-in for UnityEngine.RaycastHit: what Physics.Raycast reports about a hit.
namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's RaycastHit, this has no transform or rigidbody.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider _collider;
        internal Vector3 _point;
        internal Vector3 _normal;
        internal float _distance;

        public Collider collider { get { return _collider; } }
        public Vector3 point { get { return _point; } }
        public Vector3 normal { get { return _normal; } }
        public float distance { get { return _distance; } }
    }
}
