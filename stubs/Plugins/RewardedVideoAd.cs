// Stands in for the rewarded-video ad network: no video is shown, and on the next frame the view reports finished.
using System;
using UnityEngine;

public static class RewardedVideoAd
{
    public static void Show(Action<bool> onFinished)
    {
        Debug.Log("Rewarded video: nothing shown, reported finished");
        PluginCallbacks.NextFrame(delegate { onFinished(true); });
    }
}
