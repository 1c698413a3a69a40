// Stands in for UnityEngine.Component and Behaviour: the parts attached to a GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }

        // a clone made by Instantiate starts fresh on its new GameObject
        internal virtual void ResetForClone() { _gameObject = null; }

        // called on a clone once its references point into the cloned hierarchy
        internal virtual void EngineCloned() { }

        public T GetComponent<T>() where T : Component { return _gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return _gameObject.GetComponentsInChildren<T>(); }

        public Animation animation { get { return _gameObject.animation; } }
        public Collider collider { get { return _gameObject.collider; } }
        public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && _gameObject != null && _gameObject.activeInHierarchy)
                {
                    if (value) mb.EngineEnable(); else mb.EngineDisable();
                }
            }
        }

        // one frame of the engine's own work (clips, sounds); runs after Update for enabled behaviours on active objects
        internal virtual void EngineUpdate() { }
    }
}
