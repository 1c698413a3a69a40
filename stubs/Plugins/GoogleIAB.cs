// Stands in for Prime31's GoogleIAB (Google Play billing): lists the SKUs asked for; a purchase is unpaid unless a test sets TestPays.
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    /// <summary>
    /// Only a test's own call sets this. While it is false every purchase fails unpaid.
    /// </summary>
    public static bool TestPays = false;

    private static bool _logging;
    private static int _orderCount;
    private static Dictionary<string, GooglePurchase> _owned = new Dictionary<string, GooglePurchase>();
    private static Dictionary<string, string> _issuedTokens = new Dictionary<string, string>();

    public static void enableLogging(bool shouldEnable)
    {
        _logging = shouldEnable;
    }

    /// <summary>
    /// The public key is ignored. Prime31's plugin gives it to billing so that purchase signatures
    /// can be checked.
    /// </summary>
    public static void init(string publicKey)
    {
        Log("init");
        GoogleIABManager.billingSupported();
    }

    public static void queryInventory(string[] skus)
    {
        Log("queryInventory " + string.Join(", ", skus));
        List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
        foreach (string sku in skus)
        {
            // Every SKU asked for gets a listing made from its id. Google Play returns listings
            // only for products defined in the store.
            skuInfos.Add(new GoogleSkuInfo(sku));
        }
        GoogleIABManager.queryInventorySucceeded(new List<GooglePurchase>(_owned.Values), skuInfos);
    }

    public static void purchaseProduct(string sku)
    {
        Log("purchaseProduct " + sku);
        if (!TestPays)
        {
            GoogleIABManager.purchaseFailed("Payment declined, nothing was charged for " + sku);
            return;
        }
        if (_owned.ContainsKey(sku))
        {
            GoogleIABManager.purchaseFailed("Unable to buy item (response: 7:Item Already Owned)");
            return;
        }
        _orderCount++;
        GooglePurchase purchase = new GooglePurchase(sku, "token." + sku + "." + _orderCount);
        _owned[sku] = purchase;
        _issuedTokens[purchase.purchaseToken] = sku;
        GoogleIABManager.purchaseSucceeded(purchase);
    }

    public static void consumeProduct(string sku)
    {
        Log("consumeProduct " + sku);
        GooglePurchase purchase;
        if (_owned.TryGetValue(sku, out purchase))
        {
            _owned.Remove(sku);
            GoogleIABManager.consumePurchaseSucceeded(purchase);
        }
        else
        {
            GoogleIABManager.consumePurchaseFailed("Item not owned: " + sku);
        }
    }

    public static void consumeProducts(string[] skus)
    {
        foreach (string sku in skus)
        {
            consumeProduct(sku);
        }
    }

    internal static bool IsIssued(string productId, string purchaseToken)
    {
        string sku;
        return purchaseToken != null && _issuedTokens.TryGetValue(purchaseToken, out sku) && sku == productId;
    }

    private static void Log(string message)
    {
        if (_logging)
        {
            Debug.Log("GoogleIAB: " + message);
        }
    }
}
