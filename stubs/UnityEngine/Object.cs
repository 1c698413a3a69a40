// Stands in for UnityEngine.Object: names, Unity's null for destroyed objects, Instantiate, Destroy and the object finders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        int _id = ++_nextId;
        internal bool _destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool Alive(Object o) { return (object)o != null && !o._destroyed; }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object x, Object y)
        {
            bool xa = Alive(x), ya = Alive(y);
            if (!xa || !ya) return !xa && !ya;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }

        public override int GetHashCode() { return _id; }

        internal Object CloneRaw() { Object copy = (Object)MemberwiseClone(); copy._id = ++_nextId; copy._destroyed = false; return copy; }

        // Instantiate ---------------------------------------------------------------------------

        public static Object Instantiate(Object original)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp == null)
            {
                Object copy = original.CloneRaw();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = go ?? comp.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            EngineHost.BeginDefer();
            GameObject clone;
            try
            {
                clone = CloneHierarchy(source, null, map);
                clone.name = source.name + "(Clone)";
                if (source._asset) clone.SetActiveSilently(true);
                foreach (var pair in map)
                {
                    Component c = pair.Value as Component;
                    if (c != null && !(c is Transform)) RemapFields(c, map);
                }
            }
            finally { EngineHost.EndDefer(); }
            return go != null ? clone : (Object)map[comp];
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return Instantiate(original);
            // place the clone before its Awake runs, as Unity does
            EngineHost.BeginDefer();
            try
            {
                Object result = Instantiate(original);
                GameObject clone = result as GameObject ?? ((Component)result).gameObject;
                clone.transform.position = position;
                clone.transform.rotation = rotation;
                return result;
            }
            finally { EngineHost.EndDefer(); }
        }

        static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name);
            map[src] = dst;
            dst.CopyStateFrom(src);
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            dt.CopyLocalFrom(st);
            if (parent != null) dt.AttachTo(parent);
            foreach (Component c in src.ComponentList)
            {
                if (c is Transform) continue;
                Component copy = (Component)c.CloneRaw();
                copy.ResetForClone();
                map[c] = copy;
                dst.Attach(copy);
                EngineHost.ComponentAdded(copy);
            }
            foreach (Transform child in st.ChildList) CloneHierarchy(child.gameObject, dt, map);
            return dst;
        }

        // Points the clone's references into the cloned hierarchy and gives it its own arrays and lists;
        // delegates are not copied (Unity does not serialize them).
        static void RemapFields(Component target, Dictionary<object, object> map)
        {
            for (Type t = target.GetType(); t != typeof(Component); t = t.BaseType)
            {
                if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
                // Every instance field is copied and remapped here, private and unserialized ones
                // included; Unity's Instantiate carries over only serialized fields and leaves the
                // others at their initial values.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsValueType || f.FieldType == typeof(string)) continue;
                    object v = f.GetValue(target);
                    if (v == null) continue;
                    if (v is Delegate) { f.SetValue(target, null); continue; }
                    object nv = RemapValue(v, map);
                    if (!ReferenceEquals(nv, v)) f.SetValue(target, nv);
                }
            }
            target.EngineCloned();
        }

        static object RemapValue(object v, Dictionary<object, object> map)
        {
            object mapped;
            if (v is Object)
                return map.TryGetValue(v, out mapped) ? mapped : v;
            Array arr = v as Array;
            if (arr != null)
            {
                Array copy = (Array)arr.Clone();
                if (arr.Rank == 1 && !arr.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++)
                    {
                        object e = copy.GetValue(i);
                        if (e is Object && map.TryGetValue(e, out mapped)) copy.SetValue(mapped, i);
                    }
                return copy;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v)
                    copy.Add(e is Object && map.TryGetValue(e, out mapped) ? mapped : e);
                return copy;
            }
            // Any other object, such as an instance of a serializable class or a dictionary, stays
            // shared between the original and the clone; Unity gives the clone its own copy of
            // serialized class fields.
            return v;
        }

        // Destroy -------------------------------------------------------------------------------

        // destroyed at the end of the frame
        public static void Destroy(Object obj)
        {
            if (Alive(obj)) EngineHost.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (Alive(obj)) EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object here marks its whole root as kept; Unity only logs a warning and
            // keeps nothing unless the object is a root.
            if (go != null) go.transform.root.gameObject._keep = true;
        }

        // Finders -------------------------------------------------------------------------------

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in EngineHost.Objects.ToArray())
            {
                if (!go.activeInHierarchy || go._destroyed) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.ComponentList)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array result = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
    }
}
