// Stands in for the IAP receipt verification service: a receipt is authentic only if the billing stand-in issued it while set to pay.
using UnityEngine;

namespace IAPVerification
{
    public static class IAPVerificationManager
    {
        public static void Initialize(string key, string appId, string appVersion, int timeoutSeconds)
        {
            Debug.Log("IAPVerification: verifying receipts for " + appId + " " + appVersion);
        }

        public static bool IsReceiptAuthentic(string packageName, string productId, string purchaseToken)
        {
            bool authentic = GoogleIAB.TestPays && GoogleIAB.IsIssued(productId, purchaseToken);
            Debug.Log("IAPVerification: receipt for " + packageName + "/" + productId + (authentic ? " is authentic" : " is not authentic"));
            return authentic;
        }
    }
}
