// Stands in for NGUI 2.x's layout pieces: UIPanel (clipping), UIRoot, UIGrid, UIDraggablePanel, UIScrollBar and UISlider.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Groups widgets; clipRange (center x, y and size z, w in the panel's local space) is what shows.</summary>
public class UIPanel : MonoBehaviour
{
    private Vector4 _clipRange = Vector4.zero;
    private float _alpha = 1f;

    public Vector4 clipRange { get { return _clipRange; } set { _clipRange = value; } }

    public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }

    /// <summary>How far content spanning min..max must move to sit inside the clip area.</summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        float hx = _clipRange.z * 0.5f;
        float hy = _clipRange.w * 0.5f;
        Vector2 minArea = new Vector2(_clipRange.x - hx, _clipRange.y - hy);
        Vector2 maxArea = new Vector2(_clipRange.x + hx, _clipRange.y + hy);
        return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
    }
}

/// <summary>Root of the UI; manualHeight is the fixed virtual height the UI is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

/// <summary>Places its children in cells, in child order (or by name when sorted).</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool repositionNow = false;
    public bool sorted = false;
    public bool hideInactive = true;

    private bool _started;

    /// <summary>How many children take a cell now.</summary>
    public int ActiveCount { get { return children().Count; } }

    void Start()
    {
        _started = true;
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>Lays the children out; before Start it is deferred to the first Update, as in NGUI.</summary>
    public void Reposition()
    {
        if (!_started)
        {
            repositionNow = true;
            return;
        }

        int x = 0, y = 0;
        foreach (Transform t in children())
        {
            float depth = t.localPosition.z;
            t.localPosition = (arrangement == Arrangement.Horizontal)
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);

            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }

    private List<Transform> children()
    {
        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
        }
        if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return list;
    }
}

/// <summary>
/// Moves a clipped panel's content: dragging moves the content while the clip area stays put on
/// screen (the clip range shifts the other way); releasing pulls it back inside the bounds.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    public bool restrictWithinPanel = true;
    /// <summary>Which axes a drag moves along (vertical only by default).</summary>
    public Vector3 scale = new Vector3(0f, 1f, 0f);
    /// <summary>Where ResetPosition puts the content: 0,0 = its top-left at the clip area's top-left.</summary>
    public Vector2 relativePositionOnReset = Vector2.zero;
    public OnDragFinished onDragFinished;

    private UIPanel _panel;
    private bool _pressed;

    public UIPanel panel
    {
        get
        {
            if (_panel == null)
            {
                _panel = GetComponent<UIPanel>();
                if (_panel == null) _panel = gameObject.AddComponent<UIPanel>();
            }
            return _panel;
        }
    }

    public bool isPressed { get { return _pressed; } }

    /// <summary>Bounds of the content's widgets in the panel's local space.</summary>
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

    /// <summary>A touch went down on (true) or up from (false) the content.</summary>
    public void Press(bool pressed)
    {
        _pressed = pressed;
        if (!pressed)
        {
            if (restrictWithinPanel) RestrictWithinBounds(false);
            if (onDragFinished != null) onDragFinished();
        }
    }

    /// <summary>The held touch moved by delta (local units).</summary>
    public void Drag(Vector2 delta)
    {
        if (!_pressed) return;
        Vector3 d = delta;
        MoveRelative(new Vector3(d.x * scale.x, d.y * scale.y, 0f));
    }

    /// <summary>Moves the content back inside the clip area; true if it had to move. The stand-in has no spring, so it always moves at once.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        Bounds b = bounds;
        Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
        if (constraint.magnitude > 0.001f)
        {
            MoveRelative(constraint);
            return true;
        }
        return false;
    }

    /// <summary>Puts the content at relativePositionOnReset within its bounds.</summary>
    public void ResetPosition()
    {
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;

        Vector4 cr = panel.clipRange;
        float hx = cr.z * 0.5f;
        float hy = cr.w * 0.5f;
        float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, relativePositionOnReset.x);
        float oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, relativePositionOnReset.y);

        Vector3 pos = transform.localPosition;
        if (scale.x != 0f) pos.x += cr.x - ox;
        if (scale.y != 0f) pos.y += cr.y - oy;
        transform.localPosition = pos;

        cr.x = ox;
        cr.y = oy;
        panel.clipRange = cr;
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        Vector4 cr = panel.clipRange;
        cr.x -= relative.x;
        cr.y -= relative.y;
        panel.clipRange = cr;
    }
}

/// <summary>Scroll bar; only its foreground sprite is used.</summary>
public class UIScrollBar : MonoBehaviour
{
    public UISprite foreground;
}

/// <summary>
/// Slider: the foreground is scaled along the slider's direction to the value; with numberOfSteps
/// the value snaps to that many steps. Changes are reported to onValueChange.
/// </summary>
public class UISlider : MonoBehaviour
{
    public enum Direction { Horizontal, Vertical }

    public delegate void OnValueChange(float val);

    public Transform foreground;
    public Direction direction = Direction.Horizontal;
    public int numberOfSteps = 0;
    /// <summary>The foreground's scale at full value (taken from the foreground on first use).</summary>
    public Vector2 fullSize = Vector2.zero;
    public OnValueChange onValueChange;

    private float _rawValue = 1f;
    private bool _initDone;
    private bool _pressed;

    public bool isPressed { get { return _pressed; } }

    public float sliderValue
    {
        get
        {
            float val = _rawValue;
            if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return val;
        }
        set { set(value, false, false); }
    }

    /// <summary>Redraws the foreground for the current value.</summary>
    public void ForceUpdate()
    {
        set(_rawValue, true, false);
    }

    /// <summary>Sets the value and redraws without reporting the change.</summary>
    public void SetSilent(float value)
    {
        set(value, false, true);
    }

    void OnPress(bool pressed)
    {
        _pressed = pressed;
    }

    private void set(float input, bool force, bool silent)
    {
        if (!_initDone)
        {
            _initDone = true;
            if (foreground != null && fullSize == Vector2.zero) fullSize = foreground.localScale;
        }

        float val = Mathf.Clamp01(input);
        if (val < 0.001f) val = 0f;

        float prevStep = sliderValue;
        _rawValue = val;
        float nextStep = sliderValue;

        if (force || prevStep != nextStep)
        {
            if (foreground != null)
            {
                Vector3 scale = fullSize;
                scale.z = foreground.localScale.z;
                if (direction == Direction.Horizontal) scale.x *= nextStep;
                else scale.y *= nextStep;
                foreground.localScale = scale;
            }

            if (!silent && onValueChange != null) onValueChange(nextStep);
        }
    }
}
