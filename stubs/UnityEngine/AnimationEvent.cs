// Stand-in for UnityEngine.AnimationEvent: a function the clip calls by name at a time, with its parameters.
namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public AnimationState animationState { get; internal set; }

        internal AnimationEvent Copy() { return (AnimationEvent)MemberwiseClone(); }
    }
}
