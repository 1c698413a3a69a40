// Stand-in for UnityEngine.Rigidbody: the flags the code sets; a body makes its colliders take part in triggers.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
    }
}
