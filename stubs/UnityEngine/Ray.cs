// Stand-in for UnityEngine.Ray: an origin and a normalised direction.
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 _origin;
        Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction) { _origin = origin; _direction = direction.normalized; }

        /// <summary>
        /// Unlike Unity's Ray, origin and direction cannot be set.
        /// </summary>
        public Vector3 origin { get { return _origin; } }
        public Vector3 direction { get { return _direction; } }

        public Vector3 GetPoint(float distance) { return _origin + _direction * distance; }
    }
}
