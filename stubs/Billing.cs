// Stand-in for Prime31's Google In-App Billing plugin: NOT the real plugin, and no store behind it.
// It answers unpaid: billing is supported, nothing is owned and every purchase is cancelled. Only a
// test's own call adds sku details or an owned purchase (the lists below) or completes a purchase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId, originalJson, signature;
        public override string ToString() { return "GooglePurchase " + productId; }
    }

    public class GoogleSkuInfo
    {
        public string productId, price;
        public override string ToString() { return "GoogleSkuInfo " + productId + " " + price; }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            foreach (object item in (IEnumerable)obj)
                Debug.Log(item);
        }
    }

#pragma warning disable 67 // events this stand-in never has cause to raise
    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent, queryInventoryFailedEvent, purchaseFailedEvent, consumePurchaseFailedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent, consumePurchaseSucceededEvent;

        internal static void billingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void inventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void purchaseFailed(string error) { purchaseFailedEvent?.Invoke(error); }
        internal static void awaitingVerification(string purchaseData, string signature) { purchaseCompleteAwaitingVerificationEvent?.Invoke(purchaseData, signature); }
        internal static void consumed(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
    }
#pragma warning restore 67

    public static class GoogleIAB
    {
        public static readonly List<GoogleSkuInfo> skuDetails = new List<GoogleSkuInfo>();
        public static readonly List<GooglePurchase> ownedPurchases = new List<GooglePurchase>();

        public static void init(string publicKey)
        {
            Debug.Log("GoogleIAB.init");
            // Raises billingSupportedEvent right away inside init and ignores the key, unlike the
            // real plugin, which connects to Google Play's billing service and reports later.
            GoogleIABManager.billingSupported();
        }

        public static void queryInventory(string[] skus)
        {
            GoogleIABManager.inventory(ownedPurchases.Where(p => skus.Contains(p.productId)).ToList(), skuDetails.Where(s => skus.Contains(s.productId)).ToList());
        }

        public static void purchaseProduct(string sku)
        {
            Debug.Log("GoogleIAB.purchaseProduct " + sku);
            // Every purchase fails here and no purchase dialog opens, unlike the real plugin,
            // which starts Google Play's purchase flow.
            GoogleIABManager.purchaseFailed(ownedPurchases.Any(p => p.productId == sku)
                ? "Unable to buy item (response: 7:Item Already Owned)" : "User canceled. (response: -1005:User cancelled)");
        }

        public static void consumeProduct(string sku)
        {
            ownedPurchases.RemoveAll(p => p.productId == sku);
            // Reports a successful consume even for a sku that was not owned, where the real store
            // reports a failed consume.
            GoogleIABManager.consumed(new GooglePurchase { productId = sku });
        }

        // Test-only: the store completed a purchase, which now awaits the game's verification.
        public static void completePurchase(string purchaseData, string signature)
        {
            GoogleIABManager.awaitingVerification(purchaseData, signature);
        }
    }
}
