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

/// <summary>Places its active children in a row of cells, in child order (NGUI's default arrangement).</summary>
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    private bool _started;
    private bool _repositionNow;

    /// <summary>How many children take a cell now.</summary>
    public int ActiveCount { get { return children().Count; } }

    void Start()
    {
        _started = true;
        Reposition();
    }

    void Update()
    {
        if (_repositionNow)
        {
            _repositionNow = false;
            Reposition();
        }
    }

    /// <summary>Lays the children out; before Start it is deferred to the first Update, as in NGUI.</summary>
    public void Reposition()
    {
        if (!_started)
        {
            _repositionNow = true;
            return;
        }

        int x = 0;
        foreach (Transform t in children())
        {
            t.localPosition = new Vector3(cellWidth * x, 0f, t.localPosition.z);
            x++;
        }
    }

    private List<Transform> children()
    {
        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (t.gameObject.activeSelf) list.Add(t);
        }
        return list;
    }
}

/// <summary>
/// Moves a clipped panel's content vertically: the content moves while the clip area stays put on
/// screen (the clip range shifts the other way). Nothing here drags it (the host only clicks), so
/// it is never held and no drag finishes.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
    public delegate void OnDragFinished();

    public OnDragFinished onDragFinished;

    private UIPanel _panel;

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

    public bool isPressed { get { return false; } }

    /// <summary>Bounds of the content's widgets in the panel's local space.</summary>
    public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }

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

    /// <summary>Puts the top of the content at the top of the clip area.</summary>
    public void ResetPosition()
    {
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;

        Vector4 cr = panel.clipRange;
        float ox = b.min.x + cr.z * 0.5f;
        float oy = b.max.y - cr.w * 0.5f;

        Vector3 pos = transform.localPosition;
        pos.y += cr.y - oy;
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
/// Slider: the foreground is scaled along x to the value; with numberOfSteps the value snaps to
/// that many steps.
/// </summary>
public class UISlider : MonoBehaviour
{
    public Transform foreground;
    public int numberOfSteps = 0;

    private Vector2 _fullSize;      // the foreground's scale at full value, taken from it on first use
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
    }

    /// <summary>Redraws the foreground for the current value.</summary>
    public void ForceUpdate()
    {
        set(_rawValue, true);
    }

    /// <summary>Sets the value and redraws.</summary>
    public void SetSilent(float value)
    {
        set(value, false);
    }

    void OnPress(bool pressed)
    {
        _pressed = pressed;
    }

    private void set(float input, bool force)
    {
        if (!_initDone)
        {
            _initDone = true;
            if (foreground != null) _fullSize = foreground.localScale;
        }

        float val = Mathf.Clamp01(input);
        if (val < 0.001f) val = 0f;

        float prevStep = sliderValue;
        _rawValue = val;
        float nextStep = sliderValue;

        if ((force || prevStep != nextStep) && foreground != null)
        {
            Vector3 scale = _fullSize;
            scale.z = foreground.localScale.z;
            scale.x *= nextStep;
            foreground.localScale = scale;
        }
    }
}
