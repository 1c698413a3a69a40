// Stand-in for UnityEngine.AudioListener: the global volume and pause of all sound.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static float _volume = 1f;

        public static float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }

        // While paused no source advances.
        public static bool pause { get; set; }
    }
}
