// Stand-in for UnityEngine.Physics: raycasts against the active box colliders and trigger enter/exit between overlapping boxes.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        // Trigger pairs overlapping at the last Simulate, keyed by both instance ids.
        static Dictionary<(int, int), (Collider, Collider)> _touching = new Dictionary<(int, int), (Collider, Collider)>();
        // The layer collision matrix: pairs of layers whose colliders never touch.
        static readonly bool[,] _ignoreLayers = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            _ignoreLayers[layer1, layer2] = _ignoreLayers[layer2, layer1] = ignore;
        }

        static List<Collider> ActiveColliders()
        {
            var list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (IsLive(c)) list.Add(c);
            return list;
        }

        static bool IsLive(Collider c)
        {
            return Object.Alive(c) && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
        {
            return RaycastAll(new Ray(origin, direction), distance, layerMask);
        }

        // Every hit, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude < 0.5f) return hits.ToArray();
            foreach (Collider c in ActiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit hit;
                if (c.Raycast(ray, out hit, distance)) hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Once a frame: OnTriggerEnter when a pair starts to overlap, OnTriggerExit when it stops while
        // both are still there. A pair counts when one is a trigger and one has a Rigidbody, as in Unity.
        internal static void Simulate()
        {
            List<Collider> colliders = ActiveColliders();
            var bodies = new Rigidbody[colliders.Count];
            var boxes = new Bounds[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                bodies[i] = colliders[i].attachedRigidbody;
                boxes[i] = colliders[i].bounds;
            }
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            // Every pair with a body on its first side: the other side is any collider not on the same body.
            for (int i = 0; i < colliders.Count; i++)
            {
                if (bodies[i] == null || !bodies[i].detectCollisions) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    if (j == i || (bodies[j] != null && (j < i || bodies[j] == bodies[i] || !bodies[j].detectCollisions))) continue;
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (_ignoreLayers[a.gameObject.layer, b.gameObject.layer]) continue;
                    if (!boxes[i].Intersects(boxes[j]) || !a.Overlaps(b)) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());
                    now[key] = (a, b);
                }
            }
            var before = _touching;
            _touching = now;
            foreach (var pair in now)
                if (!before.ContainsKey(pair.Key)) Send("OnTriggerEnter", pair.Value.Item1, pair.Value.Item2);
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && IsLive(pair.Value.Item1) && IsLive(pair.Value.Item2))
                    Send("OnTriggerExit", pair.Value.Item1, pair.Value.Item2);
        }

        static void Send(string message, Collider a, Collider b)
        {
            Deliver(message, a, b);
            if (IsLive(a) && IsLive(b)) Deliver(message, b, a);
        }

        // To the collider's object, and to its Rigidbody's object when that is another one.
        static void Deliver(string message, Collider self, Collider other)
        {
            self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
                rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
