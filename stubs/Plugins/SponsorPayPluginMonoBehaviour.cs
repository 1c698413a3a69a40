// Stands in for the SponsorPay (Fyber) Unity plugin: no interstitial is ever available, so nothing is shown.
using UnityEngine;

public static class SponsorPayPluginMonoBehaviour
{
    public static readonly SponsorPayPlugin PluginInstance = new SponsorPayPlugin();
}

public class SponsorPayPlugin
{
    public void RequestInterstitialAds()
    {
        Debug.Log("SponsorPay: no interstitial ad available");
    }
}
