using UnityEngine;

/// <summary>
/// Base of every UI panel. A panel is loaded once per scene under the UI camera and parked off
/// screen; Intro slides it to the centre and Outro slides it back off. Outro never deactivates
/// the GameObject, so UIManager.UnloadUI still finds hidden panels and destroys them.
/// </summary>
public abstract class RGUIPanel : MonoBehaviour
{
    protected const float TRANSITION_TIME = 0.25f;

    /// <summary>
    /// Far outside any screen, for parking panels and widgets that should not be seen.
    /// </summary>
    protected static readonly Vector3 OffPosition = new Vector3(10000.0f, 0.0f, 0.0f);

    private bool _onScreen;

    /// <summary>
    /// True between Intro and Outro.
    /// </summary>
    protected bool OnScreen
    {
        get { return _onScreen; }
    }

    /// <summary>
    /// Instantiates the panel prefab at resourcesPath as a child of parent, parked off screen and
    /// named after the panel class (PanelPauseMenu finds "PanelHUD" by name).
    /// </summary>
    public static T Load<T>(GameObject parent, string resourcesPath) where T : RGUIPanel
    {
        GameObject prefab = Resources.Load(resourcesPath, typeof(GameObject)) as GameObject;
        GameObject go = Instantiate(prefab) as GameObject;
        go.name = typeof(T).Name;
        go.transform.parent = parent.transform;
        go.transform.localPosition = OffPosition;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        go.layer = parent.layer;
        return go.GetComponent<T>();
    }

    protected void Awake()
    {
        OnAwake();
    }

    protected void Start()
    {
        OnStart();
    }

    protected virtual void OnAwake() { }

    protected virtual void OnStart() { }

    public virtual void Intro(bool instant)
    {
        _onScreen = true;
        moveTo(Vector3.zero, instant, UITweener.Method.EaseOut);
    }

    public virtual void Outro(bool instant)
    {
        _onScreen = false;
        moveTo(OffPosition, instant, UITweener.Method.EaseIn);
    }

    /// <summary>
    /// Redraws the panel's text in the current language.
    /// </summary>
    public virtual void Localize() { }

    /// <summary>
    /// Lays the panel out for UIManager.RelativeSize.
    /// </summary>
    protected virtual void FitToScreen() { }

    protected void log(string message)
    {
        Debug.Log(name + ": " + message);
    }

    /// <summary>
    /// A zero-length tween lands at once and stops any slide still running.
    /// </summary>
    private void moveTo(Vector3 position, bool instant, UITweener.Method method)
    {
        TweenPosition tween = TweenPosition.Begin(gameObject, instant ? 0.0f : TRANSITION_TIME, position);
        tween.method = method;
    }
}
