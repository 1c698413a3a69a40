// Stand-in for UnityEngine.AudioSource: play state of a clip (playing until its length passes, or while looping), no sound.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        float _volume = 1f;
        float _time;
        bool _playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }

        public bool isPlaying { get { return _playing; } }

        public void Play()
        {
            if (clip == null) return;
            _time = 0f;
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
            _time = 0f;
        }

        // One frame of real time (sound does not follow Time.timeScale), at the pitch's rate.
        internal override void EngineUpdate()
        {
            if (!_playing) return;
            float length = clip != null ? clip.length : 0f;
            _time += EngineHost.FrameTime * Mathf.Abs(pitch);
            if (_time < length) return;
            if (loop && length > 0f) _time %= length;
            else Stop();
        }
    }
}
