// Stand-in for UnityEngine.BoxCollider: a box (center, size) in the object's local space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool GetBox(out Vector3 worldCenter, out Vector3[] axes, out Vector3 half)
        {
            Transform t = transform;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            worldCenter = t.TransformPoint(center);
            axes = new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
            half = new Vector3(Mathf.Abs(scale.x * size.x), Mathf.Abs(scale.y * size.y), Mathf.Abs(scale.z * size.z)) * 0.5f;
            return true;
        }
    }
}
