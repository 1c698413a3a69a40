// Stands in for UnityEngine.Application, Time, Screen and SystemInfo on a simulated Android device.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { English = 10 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public sealed class Application
    {
        internal static int _loadedLevel = -1;
        internal static string _loadedLevelName = "";

        public static int loadedLevel { get { return _loadedLevel; } }
        public static string loadedLevelName { get { return _loadedLevelName; } }

        public static void LoadLevel(int index) { EngineHost.RequestLoad(index, index.ToString(), false); }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.RequestLoad(EngineHost.SceneIndex(name), name, false); }
        public static void LoadLevelAdditive(string name) { EngineHost.RequestLoad(EngineHost.SceneIndex(name), name, true); }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        // the simulated device is on a local network
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool isPlaying { get { return true; } }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Only logs the address, where Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Unity ends the player here, but this only logs and raises the flag, which keeps
            // EngineHost.Run from stepping any further frames.
            EngineHost.QuitRequested = true;
        }
    }

    public sealed class Time
    {
        static int _frameCount;
        static float _timeScale = 1f;

        internal static void BeginFrame()
        {
            _frameCount++;
            EngineHost.GameTime += deltaTime;
            EngineHost.RealTime += EngineHost.FrameTime;
        }

        internal static void Reset() { _frameCount = 0; _timeScale = 1f; }

        /// <summary>
        /// A fixed 1/30 s per frame scaled by timeScale, where Unity measures each frame.
        /// </summary>
        public static float deltaTime { get { return EngineHost.FrameTime * _timeScale; } }
        public static float time { get { return (float)EngineHost.GameTime; } }
        public static float realtimeSinceStartup { get { return (float)EngineHost.RealTime; } }
        public static float timeSinceLevelLoad { get { return (float)(EngineHost.GameTime - EngineHost.LevelStartTime); } }
        public static int frameCount { get { return _frameCount; } }
        public static float timeScale { get { return _timeScale; } set { _timeScale = Math.Max(0f, value); } }
    }

    public sealed class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public sealed class SystemInfo
    {
        public static string deviceModel { get { return "Generic Android phone"; } }
        public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
        public static string graphicsDeviceName { get { return "Generic GPU"; } }
    }
}
