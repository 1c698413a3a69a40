// Stand-in for UnityEngine.AudioSource: play state of a clip (playing until its length passes, or while looping), no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        float _volume = 1f;
        float _time;
        bool _playing;
        bool _paused;
        bool _awoken;
        List<float> _oneShots = new List<float>();    // time left of each PlayOneShot sound

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float pitch { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }

        public float time
        {
            get { return _time; }
            set { _time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; }
        }

        public bool isPlaying { get { return (_playing && !_paused) || _oneShots.Count > 0; } }

        // From the start, or on from where Pause left it.
        public void Play()
        {
            _awoken = true;
            if (clip == null) return;
            if (!_paused) _time = 0f;
            _playing = true;
            _paused = false;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) _oneShots.Add(clip.length);
        }

        public void Stop()
        {
            _awoken = true;
            _playing = false;
            _paused = false;
            _time = 0f;
        }

        public void Pause()
        {
            if (_playing) _paused = true;
        }

        // One frame of real time (sound does not follow Time.timeScale), at the pitch's rate.
        internal override void EngineUpdate()
        {
            if (!_awoken)
            {
                _awoken = true;
                if (playOnAwake && clip != null) Play();
            }
            if (AudioListener.pause) return;
            float dt = EngineHost.FrameTime * Mathf.Abs(pitch);
            for (int i = _oneShots.Count - 1; i >= 0; i--)
            {
                _oneShots[i] -= EngineHost.FrameTime;
                if (_oneShots[i] <= 0f) _oneShots.RemoveAt(i);
            }
            if (!_playing || _paused) return;
            float length = clip != null ? clip.length : 0f;
            _time += dt;
            if (_time < length) return;
            if (loop && length > 0f) _time %= length;
            else Stop();
        }
    }
}
