// Stands in for NGUI 2.x's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha): each frame moves a value from `from` to `to` over its duration, then ends.
using UnityEngine;

/// <summary>
/// Base of the tweens. Runs in Update on real (unscaled) time unless ignoreTimeScale is off, so UI
/// still animates while the game is paused. A Once tween that reaches its end disables itself and
/// reports to onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

    public enum Style { Once, Loop, PingPong }

    public delegate void OnFinished(UITweener tween);

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay = 0f;
    public float duration = 1f;
    public OnFinished onFinished;

    private bool _started;
    private float _startTime;
    private float _duration;
    private float _amountPerDelta = 1000f;
    private float _factor;
    private float _lastRealTime;
    private bool _realTimeStarted;

    public float amountPerDelta
    {
        get
        {
            if (_duration != duration)
            {
                _duration = duration;
                _amountPerDelta = Mathf.Abs((duration > 0f) ? 1f / duration : 1000f) * Mathf.Sign(_amountPerDelta);
            }
            return _amountPerDelta;
        }
    }

    /// <summary>Progress, 0 at `from` and 1 at `to`.</summary>
    public float tweenFactor { get { return _factor; } }

    /// <summary>True while playing forward.</summary>
    public bool isForward { get { return amountPerDelta > 0f; } }

    protected virtual void OnEnable()
    {
        _realTimeStarted = false;
    }

    protected virtual void Start()
    {
        Update();
    }

    protected virtual void Update()
    {
        float delta, time;
        if (ignoreTimeScale)
        {
            time = Time.realtimeSinceStartup;
            delta = _realTimeStarted ? Mathf.Clamp(time - _lastRealTime, 0f, 1f) : 0f;
            _realTimeStarted = true;
            _lastRealTime = time;
        }
        else
        {
            time = Time.time;
            delta = Time.deltaTime;
        }

        if (!_started)
        {
            _started = true;
            _startTime = time + delay;
        }
        if (time < _startTime) return;

        _factor += amountPerDelta * delta;

        if (style == Style.Loop)
        {
            if (_factor > 1f) _factor -= Mathf.Floor(_factor);
        }
        else if (style == Style.PingPong)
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

        if (style == Style.Once && (_factor > 1f || _factor < 0f))
        {
            _factor = Mathf.Clamp01(_factor);
            Sample(_factor, true);

            if (onFinished != null) onFinished(this);

            if ((_factor == 1f && _amountPerDelta > 0f) || (_factor == 0f && _amountPerDelta < 0f))
                enabled = false;
        }
        else
        {
            Sample(_factor, false);
        }
    }

    protected virtual void OnDisable()
    {
        _started = false;
    }

    /// <summary>Applies the value at the given progress, eased by method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);

        if (method == Method.EaseIn)
        {
            val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
        }
        else if (method == Method.EaseOut)
        {
            val = Mathf.Sin(0.5f * Mathf.PI * val);
        }
        else if (method == Method.EaseInOut)
        {
            const float pi2 = Mathf.PI * 2f;
            val = val - Mathf.Sin(val * pi2) / pi2;
        }
        else if (method == Method.BounceIn)
        {
            val = bounce(val);
        }
        else if (method == Method.BounceOut)
        {
            val = 1f - bounce(1f - val);
        }

        OnUpdate(val, isFinished);
    }

    private static float bounce(float val)
    {
        if (val < 0.363636f) val = 7.5685f * val * val;
        else if (val < 0.727272f) { val -= 0.545454f; val = 7.5625f * val * val + 0.75f; }
        else if (val < 0.909090f) { val -= 0.818181f; val = 7.5625f * val * val + 0.9375f; }
        else { val -= 0.9545454f; val = 7.5625f * val * val + 0.984375f; }
        return val;
    }

    /// <summary>Plays forward (true) or back to `from` (false) from where it is.</summary>
    public void Play(bool forward)
    {
        _amountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward) _amountPerDelta = -_amountPerDelta;
        enabled = true;
        Update();
    }

    /// <summary>Goes back to the start of the current direction.</summary>
    public void Reset()
    {
        _started = false;
        _factor = (_amountPerDelta < 0f) ? 1f : 0f;
        Sample(_factor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Finds or adds a T on go and restarts it from the beginning, playing forward once.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp._started = false;
        comp.duration = duration;
        comp._factor = 0f;
        comp._amountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.onFinished = null;
        comp.enabled = true;
        return comp;
    }
}

/// <summary>Tweens the object's local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        position = from * (1f - factor) + to * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Tweens the object's local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        scale = from * (1f - factor) + to * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
        comp.from = comp.scale;
        comp.to = scale;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Tweens the alpha of the object's panel, or else of its (or its first child's) widget.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private UIWidget _widget;
    private UIPanel _panel;

    public float alpha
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

    protected override void OnUpdate(float factor, bool isFinished)
    {
        alpha = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
