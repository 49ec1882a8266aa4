// Stands in for Prime31's Google IAB plugin (namespace Prime31): GoogleIAB calls and GoogleIABManager events, answered
// on the next frame. Billing is supported, the inventory holds no purchase unless a test has called
// AddOwnedProduct (each asked SKU is offered at price 0), a purchase ends unpaid (purchaseFailedEvent, response
// 6 = error) unless a test has called SetNextPurchaseSucceeds(true) before it; consuming succeeds. Leaves out
// signature checks, subscriptions and the vendor's other calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
        public string orderId;
        public long purchaseTime;
        public string type;
        public string originalJson;
    }

    public class GoogleSkuInfo
    {
        public string price;
        public string priceCurrencyCode;
        public long priceAmountMicros;
        public string title;
        public string productId;

        public override string ToString()
        {
            return string.Format("[GoogleSkuInfo: productId={0}, price={1} {2}]", productId, price, priceCurrencyCode);
        }
    }

    public static class GoogleIABManager
    {
#pragma warning disable CS0067 // the failures and verification step the stand-in never meets
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore CS0067

        internal static void RaiseBillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void RaiseInventory(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void RaisePurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void RaisePurchaseFailed(string message, int response) { purchaseFailedEvent?.Invoke(message, response); }
        internal static void RaiseConsumeSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
    }

    public static class GoogleIAB
    {
        private const int ErrorResponse = 6;
        private static readonly List<string> _ownedProducts = new List<string>();
        private static bool _isNextPurchaseSucceeding;
        private static int _ordersCount;

        /// <summary>
        /// For tests only: makes the next purchaseProduct succeed (true) or end unpaid as usual (false).
        /// </summary>
        public static void SetNextPurchaseSucceeds(bool isSucceeding)
        {
            _isNextPurchaseSucceeding = isSucceeding;
        }

        /// <summary>
        /// For tests only: puts a product the player owns into the inventory that the next queryInventory reports.
        /// </summary>
        public static void AddOwnedProduct(string sku)
        {
            _ownedProducts.Add(sku);
        }

        public static void init(string publicKey)
        {
            Debug.Log("GoogleIAB.init (stand-in: billing supported)");
            PluginCallbacks.NextFrame(GoogleIABManager.RaiseBillingSupported);
        }

        public static void setAutoVerifySignatures(bool shouldVerify)
        {
        }

        public static void queryInventory(string[] skus)
        {
            List<GoogleSkuInfo> skuInfos = skus.Select(sku => new GoogleSkuInfo
            {
                productId = sku, title = sku, price = "0.00", priceCurrencyCode = "USD", priceAmountMicros = 0
            }).ToList();
            List<GooglePurchase> purchases = _ownedProducts.Select(MakePurchase).ToList();
            PluginCallbacks.NextFrame(() => GoogleIABManager.RaiseInventory(purchases, skuInfos));
        }

        public static void purchaseProduct(string sku)
        {
            bool isSucceeding = _isNextPurchaseSucceeding;
            _isNextPurchaseSucceeding = false;
            Debug.Log("GoogleIAB.purchaseProduct " + sku + (isSucceeding ? " (test: paid)" : " (stand-in: unpaid)"));
            if (isSucceeding)
            {
                GooglePurchase purchase = MakePurchase(sku);
                PluginCallbacks.NextFrame(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
            }
            else
            {
                PluginCallbacks.NextFrame(() => GoogleIABManager.RaisePurchaseFailed("Purchase failed: nothing was paid", ErrorResponse));
            }
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase = MakePurchase(sku);
            PluginCallbacks.NextFrame(() => GoogleIABManager.RaiseConsumeSucceeded(purchase));
        }

        private static GooglePurchase MakePurchase(string sku)
        {
            _ordersCount++;
            return new GooglePurchase
            {
                productId = sku, orderId = "test-order-" + _ordersCount, type = "inapp",
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), originalJson = "{}"
            };
        }
    }
}
