// Stands in for NGUI 2.x's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha): each frame moves a value from where it was to its target over the duration, then ends (or, ping-ponging, turns back).
using UnityEngine;

/// <summary>
/// Base of the tweens. Runs in Update on real (unscaled) time, as NGUI's ignoreTimeScale does, so
/// UI still animates while the game is paused. A Once tween that reaches its end disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut }

    public enum Style { Once, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;

    private float _amountPerDelta;  // progress per second; negative while a ping-pong runs back
    private float _factor;
    private float _lastRealTime;
    private bool _realTimeStarted;

    void OnEnable()
    {
        _realTimeStarted = false;
    }

    void Update()
    {
        float time = Time.realtimeSinceStartup;
        float delta = _realTimeStarted ? Mathf.Clamp(time - _lastRealTime, 0f, 1f) : 0f;
        _realTimeStarted = true;
        _lastRealTime = time;

        _factor += _amountPerDelta * delta;

        if (style == Style.PingPong)
        {
            if (_factor > 1f)
            {
                _factor = 1f - (_factor - Mathf.Floor(_factor));
                _amountPerDelta = -_amountPerDelta;
            }
            else if (_factor < 0f)
            {
                _factor = -_factor;
                _factor -= Mathf.Floor(_factor);
                _amountPerDelta = -_amountPerDelta;
            }
        }
        else if (_factor > 1f)
        {
            _factor = 1f;
            Sample(1f);
            enabled = false;
            return;
        }
        Sample(_factor);
    }

    // Applies the value at the given progress, eased by method.
    private void Sample(float factor)
    {
        float val = Mathf.Clamp01(factor);
        if (method == Method.EaseIn) val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
        else if (method == Method.EaseOut) val = Mathf.Sin(0.5f * Mathf.PI * val);
        OnUpdate(val);
    }

    protected abstract void OnUpdate(float factor);

    /// <summary>Finds or adds a T on go and restarts it from the beginning, playing forward once.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp._factor = 0f;
        comp._amountPerDelta = duration > 0f ? 1f / duration : 1000f;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }

    /// <summary>With no duration the tween is at its end at once.</summary>
    protected void EndIfInstant(float duration)
    {
        if (duration > 0f) return;
        Sample(1f);
        enabled = false;
    }
}

/// <summary>Base of TweenPosition and TweenScale: moves a vector of the transform from where it was to the target.</summary>
public abstract class TweenVector3 : UITweener
{
    private Vector3 _from;
    private Vector3 _to;

    protected abstract Vector3 value { get; set; }

    protected override void OnUpdate(float factor)
    {
        value = _from * (1f - factor) + _to * factor;
    }

    protected static T Begin<T>(GameObject go, float duration, Vector3 to) where T : TweenVector3
    {
        T comp = Begin<T>(go, duration);
        comp._from = comp.value;
        comp._to = to;
        comp.EndIfInstant(duration);
        return comp;
    }
}

/// <summary>Tweens the object's local position.</summary>
public class TweenPosition : TweenVector3
{
    protected override Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin<TweenPosition>(go, duration, pos); }
}

/// <summary>Tweens the object's local scale.</summary>
public class TweenScale : TweenVector3
{
    protected override Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale) { return Begin<TweenScale>(go, duration, scale); }
}

/// <summary>Tweens the alpha of the object's panel, or else of its (or its first child's) widget.</summary>
public class TweenAlpha : UITweener
{
    private float _from;
    private float _to;
    private UIWidget _widget;
    private UIPanel _panel;

    private float alpha
    {
        get
        {
            find();
            return _panel != null ? _panel.alpha : _widget.alpha;
        }
        set
        {
            find();
            if (_panel != null) _panel.alpha = value;
            else _widget.alpha = value;
        }
    }

    private void find()
    {
        if (_panel != null || _widget != null) return;
        _panel = GetComponent<UIPanel>();
        if (_panel == null) _widget = GetComponentInChildren<UIWidget>();
    }

    protected override void OnUpdate(float factor)
    {
        alpha = Mathf.Lerp(_from, _to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp._from = comp.alpha;
        comp._to = alpha;
        comp.EndIfInstant(duration);
        return comp;
    }
}
