// Stands in for Prime31's GoogleIABManager: the billing events, raised on the frame after the store answers.
using System;
using System.Collections.Generic;

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    /// <summary>
    /// This stub never raises this event, queryInventoryFailedEvent or
    /// purchaseCompleteAwaitingVerificationEvent, so billing always reports supported and inventory
    /// queries always succeed.
    /// </summary>
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void billingSupported()
    {
        PluginCallbacks.NextFrame(delegate { if (billingSupportedEvent != null) billingSupportedEvent(); });
    }

    internal static void queryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        PluginCallbacks.NextFrame(delegate { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); });
    }

    internal static void purchaseSucceeded(GooglePurchase purchase)
    {
        PluginCallbacks.NextFrame(delegate { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); });
    }

    internal static void purchaseFailed(string error)
    {
        PluginCallbacks.NextFrame(delegate { if (purchaseFailedEvent != null) purchaseFailedEvent(error); });
    }

    internal static void consumePurchaseSucceeded(GooglePurchase purchase)
    {
        PluginCallbacks.NextFrame(delegate { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); });
    }

    internal static void consumePurchaseFailed(string error)
    {
        PluginCallbacks.NextFrame(delegate { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); });
    }
}
