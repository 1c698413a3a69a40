// Stand-in for UnityEngine.AnimationClip and WrapMode: a named clip with a length and events (no curves; the host sets the length).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, ClampForever = 8 }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            AnimationEvent copy = evt.Copy();
            int i = _events.Count;
            while (i > 0 && _events[i - 1].time > copy.time) i--;
            _events.Insert(i, copy);
        }

        internal List<AnimationEvent> EventList { get { return _events; } }
    }
}
