/*
 * Full-screen backdrop that scales the fill and overlay to the screen size plus 4 units on each
 * axis, so they overhang the screen, and stretches the gel band's width at a fixed 724 height.
 */
using UnityEngine;

public class PanelBackground : RGUIPanel
{
    public UISprite Fill;
    public UISprite Overlay;
    public UISprite Gel;
    
    private Vector2 _screen;
    
    protected override void OnStart()
    {
        base.OnStart();
        FitToScreen();
    }
    
    public override void Localize()
    {}

    protected override void FitToScreen()
    {
        _screen = UIManager.RelativeSize + new Vector2(4.0f, 4.0f);
        Fill.transform.localScale      = new Vector3(_screen.x, _screen.y, 1.0f);
        Overlay.transform.localScale   = new Vector3(_screen.x, _screen.y, 1.0f);
        Gel.transform.localScale       = new Vector3(_screen.x, 724.0f, 1.0f);
    }
}
