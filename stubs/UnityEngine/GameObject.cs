// Stands in for UnityEngine.GameObject: components, activation, tags and layers, messages and the scene finders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        readonly List<Component> _components = new List<Component>();
        readonly Transform _transform;
        bool _activeSelf = true;
        string _tag = "Untagged";
        internal bool _asset;   // a registered prefab or a loaded placeholder: never active, never updated
        internal bool _blank;   // a blank placeholder: asking it for a component adds that component
        internal bool _keep;    // DontDestroyOnLoad

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            EngineHost.Objects.Add(this);
        }

        internal List<Component> ComponentList { get { return _components; } }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        internal void CopyStateFrom(GameObject src)
        {
            _tag = src._tag; layer = src.layer; _activeSelf = src._activeSelf; _blank = src._blank;
        }

        internal void SetActiveSilently(bool value) { _activeSelf = value; }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return _transform; } }
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only layers in the range 0 to 31
        /// and reports an error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is stored as the tag in this stub, unlike Unity, which rejects a tag that is
        /// not defined in the project.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }

        // Activation ----------------------------------------------------------------------------

        public bool activeSelf { get { return _activeSelf; } }

        // active through the parents, ignoring whether the root is an asset
        internal bool ActiveChain
        {
            get { Transform p = _transform.parent; return _activeSelf && (p == null || p.gameObject.ActiveChain); }
        }

        public bool activeInHierarchy
        {
            get { Transform p = _transform.parent; return _activeSelf && !_destroyed && (p == null ? !_asset : p.gameObject.activeInHierarchy); }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) EngineHost.ActiveChanged(this, !was);
        }

        // Components ----------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T), false); }

        internal Component AddComponent(Type type, bool fill)
        {
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
            if (type == typeof(Transform)) return _transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (fill) Resources.FillBlankReferences(c);
            EngineHost.ComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            // When nothing matches, a blank placeholder adds the asked-for component and fills its
            // blank references, where Unity's GetComponent would give null; other objects give
            // null as Unity does.
            return _blank ? AddComponent(type, true) : null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        Component[] GetComponents(Type type)
        {
            var list = new List<Component>();
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) list.Add(c);
            return ToArray(list, type);
        }

        public T[] GetComponents<T>() where T : Component { return (T[])GetComponents(typeof(T)); }

        Component GetComponentInChildren(Type type)
        {
            Component found = FindInChildren(type);
            // A blank placeholder adds the missing component to itself here, whereas Unity's
            // GetComponentInChildren would return null.
            if (found == null && _blank) found = AddComponent(type, true);
            return found;
        }

        Component FindInChildren(Type type)
        {
            if (!ActiveChain) return null;
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            foreach (Transform child in _transform.ChildList)
            {
                Component c = child.gameObject.FindInChildren(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }

        // the active ones, as Unity 4 gives them
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            var list = new List<Component>();
            CollectInChildren(typeof(T), list);
            return (T[])ToArray(list, typeof(T));
        }

        void CollectInChildren(Type type, List<Component> list)
        {
            if (!ActiveChain) return;
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) list.Add(c);
            foreach (Transform child in _transform.ChildList) child.gameObject.CollectInChildren(type, list);
        }

        static Component[] ToArray(List<Component> list, Type type)
        {
            Array a = Array.CreateInstance(typeof(Component).IsAssignableFrom(type) ? type : typeof(Component), list.Count);
            for (int i = 0; i < list.Count; i++) a.SetValue(list[i], i);
            return (Component[])a;
        }

        // Engine shortcuts of Unity 4 -----------------------------------------------------------

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        // Messages ------------------------------------------------------------------------------

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // calls the method on every MonoBehaviour of this object (disabled ones too, as Unity does)
        bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb._destroyed) continue;
                if (Messages.Call(mb, methodName, value, value != null)) received = true;
            }
            return received;
        }

        // Finders -------------------------------------------------------------------------------

        // A name, or a path "A/B/C" matched from the end of the hierarchy ("/A/B" starts at a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in EngineHost.Objects.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go._transform;
                int i = parts.Length - 2;
                for (; i >= 0 && parts[i] != ""; i--)
                {
                    t = t.parent;
                    if (t == null || t.name != parts[i]) break;
                }
                if (i >= 0 && parts[i] != "") continue;
                if (rooted && t.parent != null) continue;
                return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag that no active object carries gives null in this stub, even if that tag was
            // never defined, while Unity throws for a tag not defined in the project.
            foreach (GameObject go in EngineHost.Objects)
                if (go.activeInHierarchy && go._tag == tag) return go;
            return null;
        }
    }
}
