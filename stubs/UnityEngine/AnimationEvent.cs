// Stand-in for UnityEngine.AnimationEvent: a function the clip calls by name at a time.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }

        internal AnimationEvent Copy() { return (AnimationEvent)MemberwiseClone(); }
    }
}
