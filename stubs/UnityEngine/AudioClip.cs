// Stand-in for UnityEngine.AudioClip: a blank clip with no samples, lasting one second.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }
}
