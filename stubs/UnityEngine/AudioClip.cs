// Stand-in for UnityEngine.AudioClip: a named clip with a length and no samples (a blank one lasts one second).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int _samples = 44100;
        int _frequency = 44100;
        int _channels = 1;

        public float length { get { return _frequency > 0 ? (float)_samples / _frequency : 0f; } }
        public int samples { get { return _samples; } }
        public int frequency { get { return _frequency; } }
        public int channels { get { return _channels; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, _samples = lengthSamples, _channels = channels, _frequency = frequency };
        }
    }
}
