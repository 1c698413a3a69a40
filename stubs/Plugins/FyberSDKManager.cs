// Stands in for the game's Fyber offer-wall wrapper: no wall is shown, and on the next frame the wall reports finished to the continue panel.
using System;
using UnityEngine;

public class FyberSDKManager
{
    public static readonly FyberSDKManager Instance = new FyberSDKManager();

    public void launchOfferWall()
    {
        Debug.Log("Fyber: offer wall launched, nothing shown, reported finished");
        // The wrapper hands the finished wall to PanelContinue.onofferSuccess; this assembly cannot
        // name the game's types, so the panel is reached by name, as the native side does.
        PluginCallbacks.NextFrame(delegate
        {
            Type.GetType("PanelContinue, Game", true).GetMethod("onofferSuccess").Invoke(null, null);
        });
    }
}
