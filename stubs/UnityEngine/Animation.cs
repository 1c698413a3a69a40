// Stand-in for UnityEngine.Animation (legacy): named clip states that play, fade, queue and fire their events.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> _states = new List<AnimationState>();
        bool _used;     // something was played or stopped, so the default clip does not start by itself

        public AnimationClip clip { get; set; }
        /// <summary>
        /// Stored only, since nothing here reads it, so clips always advance in the frame update.
        /// In Unity this setting moves the animation into the physics loop.
        /// </summary>
        public bool animatePhysics { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in _states) if (s.name == name) return s;
                return null;
            }
        }

        public bool IsPlaying(string name)
        {
            foreach (AnimationState s in _states)
                if (s.enabled && (s.name == name || s._source == name)) return true;
            return false;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState old = this[newName];
            if (old != null) _states.Remove(old);
            _states.Add(new AnimationState(clip, newName));
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        public IEnumerator GetEnumerator() { return _states.ToArray().GetEnumerator(); }

        public bool Play(string animation)
        {
            _used = true;
            AnimationState state = Find(animation);
            if (state == null) return false;
            PlayState(state, 0f);
            return true;
        }

        public void CrossFade(string animation, float fadeLength)
        {
            _used = true;
            AnimationState state = Find(animation);
            if (state != null) PlayState(state, fadeLength);
        }

        public AnimationState PlayQueued(string animation) { return Queue(animation, 0f); }

        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return Queue(animation, fadeLength); }

        public void Stop()
        {
            _used = true;
            foreach (AnimationState s in _states.ToArray()) StopState(s);
        }

        public void Stop(string name)
        {
            _used = true;
            foreach (AnimationState s in _states.ToArray())
                if (s.name == name || s._source == name) StopState(s);
        }

        AnimationState Find(string name)
        {
            AnimationState state = this[name];
            if (state == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
            return state;
        }

        // A queued clone of the state, started once the others in its layer have finished.
        AnimationState Queue(string animation, float fadeLength)
        {
            _used = true;
            AnimationState source = Find(animation);
            if (source == null) return null;
            AnimationState clone = new AnimationState(source.clip, source.name + " - Queued Clone");
            clone._source = source.name;
            clone.layer = source.layer;
            clone.speed = source.speed;
            clone._pending = true;
            clone._pendingFade = fadeLength;
            _states.Add(clone);
            return clone;
        }

        // Plays the state, fading it in over fadeLength; the others in its layer stop or fade out.
        void PlayState(AnimationState state, float fadeLength)
        {
            foreach (AnimationState s in _states.ToArray())
            {
                if (s == state || s.layer != state.layer) continue;
                if (s._pending) Remove(s);
                else if (s.enabled)
                {
                    if (fadeLength > 0f) FadeTo(s, 0f, fadeLength, true);
                    else StopState(s);
                }
            }
            state._pending = false;
            if (!state.enabled)
            {
                Begin(state);
                state.weight = fadeLength > 0f ? 0f : 1f;
            }
            FadeTo(state, 1f, fadeLength, false);
        }

        void Begin(AnimationState state)
        {
            state.enabled = true;
            state.time = 0f;
            state._fresh = true;
            state._stopAfterFade = false;
        }

        static void FadeTo(AnimationState state, float target, float fadeLength, bool stopAfter)
        {
            state._targetWeight = target;
            state._stopAfterFade = stopAfter;
            if (fadeLength > 0f) state._fadeRate = Mathf.Abs(target - state.weight) / fadeLength;
            else { state.weight = target; state._fadeRate = 0f; }
        }

        void StopState(AnimationState state)
        {
            state.enabled = false;
            state.time = 0f;
            state.weight = 0f;
            state._fadeRate = 0f;
            state._stopAfterFade = false;
            if (state._source != null) Remove(state);
        }

        void Remove(AnimationState state)
        {
            state._removed = true;
            state.enabled = false;
            _states.Remove(state);
        }

        // One frame: the default clip plays on the first, queued clones start, clips advance and fire events.
        internal override void EngineUpdate()
        {
            if (!_used)
            {
                _used = true;
                // There is no playAutomatically switch here. The default clip starts on the first
                // frame update whenever nothing was played or stopped before, while Unity leaves
                // it idle when playAutomatically is off.
                if (clip != null && this[clip.name] != null) Play(clip.name);
            }
            foreach (AnimationState s in _states.ToArray())
                if (s._pending && !LayerBusy(s.layer)) PlayState(s, s._pendingFade);
            float dt = Time.deltaTime;
            foreach (AnimationState s in _states.ToArray())
            {
                if (!s.enabled || s._removed) continue;
                if (s._fadeRate > 0f)
                {
                    s.weight = Mathf.MoveTowards(s.weight, s._targetWeight, s._fadeRate * dt);
                    if (s.weight == s._targetWeight)
                    {
                        s._fadeRate = 0f;
                        if (s._stopAfterFade) { StopState(s); continue; }
                    }
                }
                Advance(s, dt * s.speed);
            }
        }

        bool LayerBusy(int layer)
        {
            foreach (AnimationState s in _states)
                if (s.enabled && !s._pending && s.layer == layer) return true;
            return false;
        }

        void Advance(AnimationState state, float delta)
        {
            float from = state.time, length = state.length;
            bool fresh = state._fresh;
            state._fresh = false;
            // States have no wrapMode of their own, unlike Unity's AnimationState, so the clip's
            // mode decides, and a state without a clip plays once.
            WrapMode mode = state.clip != null ? state.clip.wrapMode : WrapMode.Once;
            if (mode == WrapMode.Loop)
            {
                state.time = from + delta;
                if (length <= 0f) return;
                // Unity's time keeps growing on a loop; the events fire on every pass.
                for (int cycle = (int)Math.Floor(from / length); cycle * length <= state.time && state.enabled; cycle++)
                    Fire(state, from - cycle * length, state.time - cycle * length, fresh && cycle == 0);
                return;
            }
            float to = from + delta;
            bool end = to >= length;
            if (end) to = length;
            state.time = to;
            Fire(state, from, to, fresh);
            if (end && state.enabled && mode != WrapMode.ClampForever) StopState(state);
        }

        // Events in (from, to], and at from too when the state has just started.
        void Fire(AnimationState state, float from, float to, bool includeFrom)
        {
            if (state.clip == null) return;
            foreach (AnimationEvent e in state.clip.EventList.ToArray())
            {
                if (!state.enabled || !enabled || !gameObject.activeInHierarchy) return;
                if ((e.time > from || (includeFrom && e.time == from)) && e.time <= to) Send(e, state);
            }
        }

        // To every script on this object (the events here carry no parameter).
        void Send(AnimationEvent e, AnimationState state)
        {
            bool received = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                if (Messages.Call(mb, e.functionName, null, false)) received = true;
            if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + state.name + "' has no receiver!");
        }

        // A clone made by Instantiate gets its own states.
        internal override void EngineCloned()
        {
            List<AnimationState> states = new List<AnimationState>();
            foreach (AnimationState s in _states) states.Add(s.Copy());
            _states = states;
        }
    }
}
