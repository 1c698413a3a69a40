// Stands in for UnityEngine.Resources and TextAsset: files under the game's Resources folder, registered prefabs, blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] _bytes = new byte[0];

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(_bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
    }

    public sealed class Resources
    {
        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path, Type type)
        {
            GameObject prefab = EngineHost.FindPrefab(path);
            if (prefab != null)
            {
                if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            // the same asset each time, as Unity gives it
            string key = path + "|" + type.FullName;
            Object found;
            if (_cache.TryGetValue(key, out found) && Object.Alive(found)) return found;
            found = Find(path, type);
            if ((object)found != null) _cache[key] = found;
            return found;
        }

        // The game's Resources folder holds text only: the art and sounds are blank placeholders.
        static Object Find(string path, Type type)
        {
            string name = Path.GetFileName(path);
            string file = FindFile(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset { name = name, _bytes = File.ReadAllBytes(file) };
            if (type == typeof(TextAsset)) return null;
            // Unity's Resources.Load returns null when no asset is at the path, but this stub
            // returns a blank placeholder of the asked type. It returns null only when exactly
            // TextAsset is asked for or the type is abstract.
            return Blank(type, name);
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(full);
            foreach (string f in Directory.GetFiles(dir))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        // a blank placeholder of the asked type: a GameObject (an asset that adds what it is asked for), a component on one, or an empty asset
        static Object Blank(Type type, string name)
        {
            if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name);
                go._blank = true;
                EngineHost.MakeAsset(go);
                return type.IsAssignableFrom(typeof(GameObject)) ? (Object)go : go.GetComponent(type);
            }
            if (type.IsAbstract) return null;
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        // Gives a component made on a blank placeholder what a loaded prefab's would have: blank children
        // for its empty serialized references, and empty arrays, lists and strings (never null once loaded).
        internal static void FillBlankReferences(Component c)
        {
            int depth = 0;
            for (Transform t = c.transform; t != null; t = t.parent) if (t.gameObject._blank) depth++;
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    Type ft = f.FieldType;
                    if (f.GetValue(c) == null)
                    {
                        if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                        else if (ft == typeof(string)) f.SetValue(c, "");
                        else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    }
                    if (depth > 4 || (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft))) continue;
                    if (ft.IsAbstract && ft != typeof(Component)) continue;
                    if (Object.Alive(f.GetValue(c) as Object)) continue;
                    GameObject child = new GameObject(f.Name);
                    child._blank = true;
                    child.transform.SetParent(c.transform, false);
                    f.SetValue(c, ft == typeof(GameObject) ? (object)child : child.GetComponent(ft));
                }
        }

        /// <summary>
        /// Unity unloads unused assets over later frames, but this stub unloads nothing and returns
        /// an operation that is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { _done = true }; }

        internal static void ClearCache()
        {
            foreach (Object o in _cache.Values)
            {
                GameObject go = o as GameObject ?? (o as Component)?.gameObject;
                if (go != null && go._blank && go._asset) EngineHost.MarkDestroyed(go);
            }
            _cache.Clear();
        }
    }
}
