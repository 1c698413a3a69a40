// Stands in for the Unity player loop: the host's interface (scenes, prefabs, frames, input) and the engine's bookkeeping.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>
        /// Every frame lasts this fixed 1/30 s, where Unity's frame time varies from frame to
        /// frame.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour Target;
            internal string Method;
            internal double Time;
        }

        sealed class PendingLoad
        {
            internal int Index;
            internal bool Additive;
            internal AsyncOperation Operation;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();
        internal static double GameTime, RealTime, LevelStartTime;
        internal static bool InEndOfFrame;

        static readonly List<Object> _destroys = new List<Object>();
        static readonly List<PendingLoad> _loads = new List<PendingLoad>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> _scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Func<GameObject>> _prefabBuilds = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        static readonly List<MonoBehaviour> _pendingAwake = new List<MonoBehaviour>();
        static int _defer;

        /// <summary>True once the game called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        // Registration --------------------------------------------------------------------------

        /// <summary>Registers a scene: build creates its root objects with the game's components.</summary>
        public static void RegisterScene(int index, string name, Action build)
        {
            _scenes[index] = new KeyValuePair<string, Action>(name, build);
        }

        /// <summary>Registers a prefab under its Resources path, built on first use; it stays hidden, is never updated and its scripts never wake.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            _prefabs.Remove(path);
            _prefabBuilds[path] = build;
        }

        internal static GameObject FindPrefab(string path)
        {
            GameObject go;
            if (_prefabs.TryGetValue(path, out go) && Object.Alive(go)) return go;
            Func<GameObject> build;
            if (!_prefabBuilds.TryGetValue(path, out build)) return null;
            BeginDefer();
            try
            {
                go = build();
                MakeAsset(go);
            }
            finally { EndDefer(); }
            _prefabs[path] = go;
            return go;
        }

        internal static void MakeAsset(GameObject go)
        {
            go.transform.Detach();
            go._asset = true;
            go.SetActiveSilently(true);
        }

        internal static int SceneIndex(string name)
        {
            foreach (var pair in _scenes)
                if (pair.Value.Key == name) return pair.Key;
            return -1;
        }

        // Frames --------------------------------------------------------------------------------

        /// <summary>Runs one frame at the fixed step.</summary>
        public static void Step()
        {
            Time.BeginFrame();
            RunStarts();
            // Physics steps exactly once per frame, ahead of Update, rather than at Unity's
            // separate fixed timestep, which may step zero or several times in a frame.
            Physics.Simulate();
            ForEachScript("Update");
            RunInvokes();
            foreach (Coroutine c in Coroutines.ToArray())
                if (c.Ready && Live(c.Owner)) c.Advance();
            foreach (Behaviour b in Behaviours())
                if (b.enabled && !b._destroyed && b.gameObject.activeInHierarchy) b.EngineUpdate();
            ForEachScript("LateUpdate");
            InEndOfFrame = true;
            try
            {
                foreach (Coroutine c in Coroutines.ToArray())
                    if (c.AtEndOfFrame && c.EndOfFrameAfter < Time.frameCount && !c.Done && Live(c.Owner)) c.Advance();
            }
            finally { InEndOfFrame = false; }
            RunDestroys();
            RunLoads();
            Objects.RemoveAll(go => go._destroyed);
            Input.EndFrame();
        }

        /// <summary>Runs the frames of that many seconds (at the fixed step, whatever the time scale).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        static bool Live(MonoBehaviour mb) { return !mb._destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy; }

        static List<Behaviour> Behaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in Objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.ComponentList)
                        if (c is Behaviour) list.Add((Behaviour)c);
            return list;
        }

        static List<MonoBehaviour> Scripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (Behaviour b in Behaviours())
                if (b is MonoBehaviour) list.Add((MonoBehaviour)b);
            return list;
        }

        static void RunStarts()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (MonoBehaviour mb in Scripts())
                    if (!mb._started && mb._awoken && mb.enabled && Live(mb)) { mb.EngineStart(); again = true; }
            }
        }

        static void ForEachScript(string message)
        {
            foreach (MonoBehaviour mb in Scripts())
                if (mb._started && mb.enabled && Live(mb)) Messages.Call(mb, message, null, false);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            Invokes.Add(new InvokeEntry { Target = target, Method = method, Time = GameTime + time });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in Invokes.ToArray())
            {
                if (e.Time > GameTime + 1e-6 || !Invokes.Remove(e) || e.Target._destroyed) continue;
                if (!Messages.Call(e.Target, e.Method, null, false))
                    Debug.LogError("Trying to Invoke method: " + e.Target.GetType().Name + "." + e.Method + " couldn't be called.");
            }
        }

        // Awake and activation ------------------------------------------------------------------

        internal static void BeginDefer() { _defer++; }

        internal static void EndDefer()
        {
            if (--_defer > 0) return;
            MonoBehaviour[] pending = _pendingAwake.ToArray();
            _pendingAwake.Clear();
            foreach (MonoBehaviour mb in pending)
                if (!mb._destroyed && mb.gameObject.activeInHierarchy) { mb.EngineAwake(); mb.EngineEnable(); }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (_defer > 0) _pendingAwake.Add(mb);
            else if (c.gameObject.activeInHierarchy) { mb.EngineAwake(); mb.EngineEnable(); }
        }

        // Called when go's activeInHierarchy turned to nowActive: wakes or disables its subtree.
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            var scripts = new List<MonoBehaviour>();
            CollectSubtree(go, scripts);
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb._destroyed) continue;
                if (!nowActive)
                {
                    mb.EngineDisable();
                    mb.StopAllCoroutines();
                }
                else if (_defer > 0) { if (!_pendingAwake.Contains(mb)) _pendingAwake.Add(mb); }
                else if (mb.gameObject.activeInHierarchy) { mb.EngineAwake(); mb.EngineEnable(); }
            }
        }

        static void CollectSubtree(GameObject go, List<MonoBehaviour> scripts)
        {
            foreach (Component c in go.ComponentList)
                if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            foreach (Transform child in go.transform.ChildList)
                if (child.gameObject.activeSelf) CollectSubtree(child.gameObject, scripts);
        }

        // Destroy -------------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj) { _destroys.Add(obj); }

        static void RunDestroys()
        {
            Object[] due = _destroys.ToArray();
            _destroys.Clear();
            foreach (Object obj in due)
                if (Object.Alive(obj)) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                var scripts = new List<MonoBehaviour>();
                CollectAll(go, scripts);
                foreach (MonoBehaviour mb in scripts) mb.EngineDisable();
                foreach (MonoBehaviour mb in scripts) EndScript(mb);
                go.transform.Detach();
                MarkDestroyed(go);
            }
            else if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (comp != null)
            {
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null) { mb.EngineDisable(); EndScript(mb); }
                comp.gameObject.ComponentList.Remove(comp);
                comp._destroyed = true;
            }
            else obj._destroyed = true;
        }

        static void EndScript(MonoBehaviour mb)
        {
            if (mb._destroyed) return;
            if (mb._awoken) Messages.Call(mb, "OnDestroy", null, false);
            mb.StopAllCoroutines();
            mb.CancelInvoke();
            mb._destroyed = true;
        }

        static void CollectAll(GameObject go, List<MonoBehaviour> scripts)
        {
            foreach (Component c in go.ComponentList)
                if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
            foreach (Transform child in go.transform.ChildList) CollectAll(child.gameObject, scripts);
        }

        internal static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.ChildList.ToArray()) MarkDestroyed(child.gameObject);
            foreach (Component c in go.ComponentList) c._destroyed = true;
            go._destroyed = true;
        }

        // Scenes --------------------------------------------------------------------------------

        // the load happens at the end of the frame
        internal static AsyncOperation RequestLoad(int index, string label, bool additive)
        {
            if (!_scenes.ContainsKey(index))
            {
                Debug.LogError("Level '" + label + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            // Unity's LoadLevelAsync loads in the background over several frames and reports
            // progress. Here the operation only turns done when RunLoads builds the whole scene at
            // once.
            var load = new PendingLoad { Index = index, Additive = additive, Operation = new AsyncOperation() };
            _loads.Add(load);
            return load.Operation;
        }

        static void RunLoads()
        {
            // a load asked for while loading waits for the next frame
            for (int n = _loads.Count; n > 0; n--)
            {
                PendingLoad load = _loads[0];
                _loads.RemoveAt(0);
                LoadNow(load.Index, load.Additive);
                load.Operation._done = true;
            }
        }

        static void LoadNow(int index, bool additive)
        {
            KeyValuePair<string, Action> scene = _scenes[index];
            // the first scene is the one the player starts with: it gets no OnLevelWasLoaded
            bool startup = Application._loadedLevel < 0;
            if (!additive)
            {
                DestroyRoots(false);
                Application._loadedLevel = index;
                Application._loadedLevelName = scene.Key;
                LevelStartTime = GameTime;
            }
            BeginDefer();
            try { if (scene.Value != null) scene.Value(); }
            finally { EndDefer(); }
            if (!additive && !startup) Broadcast("OnLevelWasLoaded", index);
        }

        // Device --------------------------------------------------------------------------------

        public static void TouchBegin(Vector2 position) { Input.SetTouch(TouchPhase.Began, position); }
        public static void TouchMove(Vector2 position) { Input.SetTouch(TouchPhase.Moved, position); }
        public static void TouchEnd(Vector2 position) { Input.SetTouch(TouchPhase.Ended, position); }
        public static void KeyDown(KeyCode key) { Input.PressKey(key); }

        /// <summary>The application gains or loses focus: OnApplicationFocus and OnApplicationPause, in Android's order.</summary>
        public static void Focus(bool focus)
        {
            if (!focus) { Broadcast("OnApplicationFocus", false); Broadcast("OnApplicationPause", true); }
            else { Broadcast("OnApplicationPause", false); Broadcast("OnApplicationFocus", true); }
        }

        static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in Scripts())
                if (mb._awoken && !mb._destroyed) Messages.Call(mb, message, value, value != null);
        }

        /// <summary>The application quits: OnApplicationQuit to every script, then every object is destroyed.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            DestroyRoots(true);
            Objects.RemoveAll(o => o._destroyed);
        }

        // destroys the scene's root objects (with the DontDestroyOnLoad ones if all), never the assets
        static void DestroyRoots(bool all)
        {
            foreach (GameObject go in Objects.ToArray())
                if (!go._destroyed && go.transform.parent == null && !go._asset && (all || !go._keep)) DestroyNow(go);
        }

        /// <summary>For tests: destroys every object and clears time, input, loads and the loaded
        /// resources; scene and prefab registrations stay.</summary>
        public static void Reset()
        {
            DestroyRoots(true);
            Resources.ClearCache();
            Objects.RemoveAll(go => go._destroyed);
            Coroutines.Clear(); Invokes.Clear(); _destroys.Clear(); _loads.Clear(); _pendingAwake.Clear();
            _defer = 0;
            GameTime = RealTime = LevelStartTime = 0;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.EngineReset();
            Application._loadedLevel = -1;
            Application._loadedLevelName = "";
            QuitRequested = false;
        }
    }
}
