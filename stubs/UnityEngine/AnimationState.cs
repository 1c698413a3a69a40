// Stand-in for UnityEngine.AnimationState: one clip's play state in an Animation.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal AnimationClip _clip;
        internal string _source;        // the state a queued clone was made from, else null
        internal bool _pending;         // a queued clone waiting for the others in its layer to finish
        internal float _pendingFade;    // its cross-fade length when it starts
        internal float _targetWeight = 1f;
        internal float _fadeRate;       // weight per second towards _targetWeight (0: none)
        internal bool _stopAfterFade;
        internal bool _fresh;           // started and not advanced yet: an event at time 0 fires
        internal bool _removed;         // a queued clone that has finished

        internal AnimationState(AnimationClip clip, string name)
        {
            _clip = clip;
            this.name = name;
            speed = 1f;
        }

        public string name { get; set; }
        public AnimationClip clip { get { return _clip; } }
        public float length { get { return _clip != null ? _clip.length : 0f; } }
        public float speed { get; set; }
        public float time { get; set; }
        public float weight { get; set; }
        public bool enabled { get; set; }
        public int layer { get; set; }

        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }

        // Like Unity's TrackedReference: false once a queued clone is gone.
        public static implicit operator bool(AnimationState state) { return state != null && !state._removed; }
    }
}
