// Stands in for NGUI 2.x's UICamera and UIEventListener: the host's press or click on a GameObject becomes NGUI's OnPress, OnSelect and OnClick messages.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The camera that draws the UI and turns touches into events. The host does the touching:
/// Click(go) is a touch that went down and up on go, delivered as NGUI delivers it:
/// OnPress(true), OnSelect(false) to the previous selection, OnPress(false), OnSelect(true)
/// (when go was not selected yet) and OnClick, each sent to every MonoBehaviour of go (so also
/// to its UIEventListener).
/// </summary>
public class UICamera : MonoBehaviour
{
    private static List<UICamera> _list = new List<UICamera>();
    private static GameObject _selected;
    private static GameObject _pressed;

    private Camera _camera;

    public Camera cachedCamera
    {
        get
        {
            if (_camera == null) _camera = GetComponent<Camera>();
            return _camera;
        }
    }

    /// <summary>The first active UI camera's Camera.</summary>
    public static Camera mainCamera
    {
        get
        {
            UICamera cam = eventHandler;
            return cam != null ? cam.cachedCamera : null;
        }
    }

    /// <summary>The first active UI camera.</summary>
    public static UICamera eventHandler
    {
        get
        {
            foreach (UICamera cam in _list)
            {
                if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy) return cam;
            }
            return null;
        }
    }

    /// <summary>The object last clicked; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
    public static GameObject selectedObject
    {
        get { return _selected; }
        set
        {
            if (_selected == value) return;
            if (_selected != null) Notify(_selected, "OnSelect", false);
            _selected = value;
            if (_selected != null) Notify(_selected, "OnSelect", true);
        }
    }

    void Awake()
    {
        _list.Add(this);
    }

    void OnDestroy()
    {
        _list.Remove(this);
    }

    /// <summary>A touch down and up on go.</summary>
    public static void Click(GameObject go)
    {
        Press(go, true);
        Press(go, false);
    }

    /// <summary>
    /// A touch going down on go (pressed) or coming up over go. Only an object a touch could hit
    /// takes a press: it must be active, and its collider, if it has one, enabled. A release over
    /// the object that took the press is a click.
    /// </summary>
    public static void Press(GameObject go, bool pressed)
    {
        if (pressed)
        {
            if (!canHit(go)) return;
            _pressed = go;
            Notify(go, "OnPress", true);
            if (go != _selected) selectedObject = null;
        }
        else
        {
            GameObject was = _pressed;
            _pressed = null;
            if (was == null) return;

            Notify(was, "OnPress", false);
            if (was == go)
            {
                selectedObject = go;
                Notify(go, "OnClick", null);
            }
        }
    }

    /// <summary>Sends funcName (with obj, if any) to every MonoBehaviour of an active go.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    private static bool canHit(GameObject go)
    {
        if (go == null || !go.activeInHierarchy) return false;
        foreach (Collider c in go.GetComponents<Collider>())
        {
            if (!c.enabled) return false;
        }
        return true;
    }
}

/// <summary>Hands NGUI's events on one object to delegates: UIEventListener.Get(go).onClick = ...</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null) onPress(gameObject, isPressed);
    }

    void OnSelect(bool selected)
    {
        if (onSelect != null) onSelect(gameObject, selected);
    }

    /// <summary>The object's listener, added if it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
