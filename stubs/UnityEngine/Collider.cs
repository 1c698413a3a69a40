// Stand-in for UnityEngine.Collider: the base of colliders (enabled, isTrigger, world bounds, attached rigidbody).
namespace UnityEngine
{
    public class Collider : Component
    {
        bool _enabled = true;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get; set; }

        // The Rigidbody on this object or the nearest parent, as Unity attaches compound colliders.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.gameObject.rigidbody;
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // The world-space axis-aligned box around the collider.
        public Bounds bounds
        {
            get
            {
                Vector3 center, half;
                Vector3[] axes;
                if (!GetBox(out center, out axes, out half)) return new Bounds(transform.position, Vector3.zero);
                Vector3 extents = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 a = axes[i] * half[i];
                    extents += new Vector3(Mathf.Abs(a.x), Mathf.Abs(a.y), Mathf.Abs(a.z));
                }
                return new Bounds(center, extents * 2f);
            }
        }

        // The collider's box in world space: center, unit axes and half lengths along them.
        internal virtual bool GetBox(out Vector3 center, out Vector3[] axes, out Vector3 half)
        {
            // A collider that does not override this has no shape: its bounds are an empty box at
            // the object's position, and it never hits a ray or overlaps anything. Unity's other
            // collider types have real shapes.
            center = Vector3.zero; axes = null; half = Vector3.zero;
            return false;
        }

        // Slab test against the oriented box; a ray that starts inside does not hit, as in Unity.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            Vector3 center, half;
            Vector3[] axes;
            if (!GetBox(out center, out axes, out half)) return false;
            Vector3 p = center - ray.origin;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int enterAxis = 0;
            float enterSign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(axes[i], p), f = Vector3.Dot(axes[i], ray.direction);
                if (Mathf.Abs(f) > 1E-08f)
                {
                    float t1 = (e + half[i]) / f, t2 = (e - half[i]) / f;
                    if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                    if (t1 > tMin) { tMin = t1; enterAxis = i; enterSign = f > 0f ? -1f : 1f; }
                    if (t2 < tMax) tMax = t2;
                    if (tMin > tMax || tMax < 0f) return false;
                }
                else if (-e - half[i] > 0f || -e + half[i] < 0f) return false;
            }
            if (tMin < 0f || tMin > distance) return false;
            hitInfo._collider = this;
            hitInfo._distance = tMin;
            hitInfo._point = ray.GetPoint(tMin);
            hitInfo._normal = axes[enterAxis] * enterSign;
            return true;
        }

        // Separating-axis test between two oriented boxes.
        internal bool Overlaps(Collider other)
        {
            Vector3 ca, ha, cb, hb;
            Vector3[] ua, ub;
            if (!GetBox(out ca, out ua, out ha) || !other.GetBox(out cb, out ub, out hb)) return false;
            Vector3 d = cb - ca;
            for (int i = 0; i < 3; i++)
            {
                if (Separated(ua[i], d, ua, ha, ub, hb)) return false;
                if (Separated(ub[i], d, ua, ha, ub, hb)) return false;
                for (int j = 0; j < 3; j++)
                    if (Separated(Vector3.Cross(ua[i], ub[j]), d, ua, ha, ub, hb)) return false;
            }
            return true;
        }

        static bool Separated(Vector3 axis, Vector3 d, Vector3[] ua, Vector3 ha, Vector3[] ub, Vector3 hb)
        {
            if (axis.sqrMagnitude < 1E-10f) return false;
            float ra = 0f, rb = 0f;
            for (int i = 0; i < 3; i++)
            {
                ra += ha[i] * Mathf.Abs(Vector3.Dot(ua[i], axis));
                rb += hb[i] * Mathf.Abs(Vector3.Dot(ub[i], axis));
            }
            return Mathf.Abs(Vector3.Dot(d, axis)) > ra + rb;
        }
    }
}
