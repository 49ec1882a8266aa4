/*
 * Connects the shared store flow to Google Play billing through the GoogleIAB plugin, which
 * answers each request with events handled here. Init calls GoogleIAB.init, and the billing
 * supported or not supported event ends init and runs the queued connect attempts. Connecting
 * queries the inventory of every configured StoreId; a successful query fills the available list
 * and the owned purchases, then reports the connection. Purchases go to GoogleIAB.purchaseProduct,
 * and the success or failure event is turned into a PurchaseResultType. Consumable products are
 * consumed after a success or when found owned during a restore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Prime31;
using Object = UnityEngine.Object;

namespace Assets.PrisaNor.Plugins.InAppStores
{
    public class GooglePlayIapStore : IapStoreBase
    {
        /// <summary>
        /// Numeric response codes that OnPurchaseFailed compares against the plugin's response
        /// value.
        /// </summary>
        private enum BillingResponse
        {
            UserCanceled = 1,
            ServiceUnavailable = 2,
            BillingUnavailable = 3,
            ItemUnavailable = 4,
            DeveloperError = 5,
            Error = 6,
            ItemAlreadyOwned = 7,
            ItemNotOwned = 8,
            IabHelperUserCancelled = -1005
        }

        public override string ApplicationUri
        {
            get { return string.Format("market://details?id={0}", BundleId); }
        }

        /// <summary>
        /// Because the base property is virtual, the base class's reads and writes, such as the
        /// reset in Init, go through this override.
        /// </summary>
        public override bool IsCanMakePaiments { get; protected set; }

        /// <summary>
        /// Set only by a successful inventory query, which is also the only way this store reports
        /// a connection. RestorePurchases connects first, so this list is filled whenever
        /// StartRestoringPurchases runs.
        /// </summary>
        private List<GooglePurchase> _purchasedProducts;


        public GooglePlayIapStore()
        {
            //Do nothing
        }

        protected override void StartInitStore(List<IapInfo> configIapInfosList)
        {
            base.StartInitStore(configIapInfosList);

            GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY");
            GoogleIAB.setAutoVerifySignatures(true);
        }

        protected override void SubscribeToStoreEvents()
        {
            base.SubscribeToStoreEvents();
            GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
            GoogleIABManager.billingSupportedEvent += OnBillingSupported;
            GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseCompleteAwaitingVerification;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
            GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
            GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        }

        /// <summary>
        /// Removes the same nine handlers that SubscribeToStoreEvents adds; any handler added there
        /// must be removed here too.
        /// </summary>
        protected override void UnsubscribeFromStoreEvents()
        {
            GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
            GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
            GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnPurchaseCompleteAwaitingVerification;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
            GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
            GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
            base.UnsubscribeFromStoreEvents();
        }

        protected override void StartConnectingToStore()
        {
            base.StartConnectingToStore();
            var iapsIDsList = new List<string>();
            // StoreId resolves by build target, so on an Android build these are the configured
            // GooglePlayId values.
            ConfigIapInfosList.ForEach(iapConfig =>
            {
                iapsIDsList.Add(iapConfig.StoreId);
            });
            // The reply arrives as OnQueryInventorySucceeded or OnQueryInventoryFailed, and each
            // of these ends the connection through OnConnected.
            GoogleIAB.queryInventory(iapsIDsList.ToArray());
        }
        /// <summary>
        /// Start purchasing process
        /// </summary>
        /// <param name="purchaseId">Purchase item id</param>
        protected override void StartPurchasing(string purchaseId)
        {
            base.StartPurchasing(purchaseId);
            GoogleIAB.purchaseProduct(purchaseId);
        }


        protected override void StartRestoringPurchases()
        {
            base.StartRestoringPurchases();

            foreach (var purchase in _purchasedProducts)
            {
                // Owned consumables are consumed instead of reported. Anything else, including a
                // product missing from the configuration, is reported as PurchaseRestored with its
                // order id.
                var info = ConfigIapInfosList.Find(info1 => purchase.productId == info1.StoreId);
                if (info != null && info.IapType == IapInfo.IapTypeCode.Consumable)
                {
                    GoogleIAB.consumeProduct(purchase.productId);
                    continue;
                }

                SetCurrentStoreIapInfo(purchase.productId);
                ExecutePurchaseComplitedCallback(PurchaseResultType.PurchaseRestored, purchase.orderId);
            }

            // Consume results arrive later through the consume events, which only log, so
            // completion is reported right after the loop.
            OnRestoringCompleted.SafeInvoke(true);
        }

        #region Store callbacks

        /// <summary>
        /// Init ends without payments, so each queued ConnectToStore call runs again and gets
        /// false.
        /// </summary>
        private void OnBillingNotSupported(string message)
        {
            Debug.Log("GooglePlayIapStore.OnBillingNotSupported message=" + message);
            
            IsCanMakePaiments = false;
            IsIniting = false;
            foreach (var callback in OnInit)
            {
                callback.SafeInvoke();
            }
            OnInit.Clear();
        }

        /// <summary>
        /// Init ends with payments allowed, so each queued ConnectToStore call runs again and goes
        /// on to connect.
        /// </summary>
        private void OnBillingSupported()
        {
            Debug.Log("GooglePlayIapStore.OnBillingSupported");
            IsCanMakePaiments = true;
            IsIniting = false;
            foreach (var callback in OnInit)
            {
                callback.SafeInvoke();
            }
            OnInit.Clear();
        }

        private static void OnConsumePurchaseFailed(string message)
        {
            Debug.Log("GooglePlayIapStore.OnConsumePurchaseFailed message=" + message);
        }

        private static void OnConsumePurchaseSucceeded(GooglePurchase purchase)
        {
            Debug.Log("GooglePlayIapStore.OnConsumePurchaseSucceeded purchase.id=" + purchase.productId);
        }

        private static void OnPurchaseCompleteAwaitingVerification(string purchaseData, string signature)
        {
            Debug.Log("GooglePlayIapStore.OnPurchaseCompleteAwaitingVerification purchaseData: " + purchaseData + " signature: " + signature);
        }

        private void OnPurchaseFailed(string message, int responce)
        {
            Debug.Log("GooglePlayIapStore.OnPurchaseFailed message=" + message + " responce=" + responce);
            var resultType = PurchaseResultType.PurchaseFailed;
            // Maps the plugin's response code to a result; for example, 7 (ItemAlreadyOwned) gives
            // PurchaseFailed and -1005 gives PurchaseCanceled. An unlisted code is logged and
            // stays PurchaseFailed.
            switch (responce)
            {
                case (int)BillingResponse.UserCanceled:
                case (int)BillingResponse.IabHelperUserCancelled:
                    resultType = PurchaseResultType.PurchaseCanceled;
                    break;
                case (int)BillingResponse.ServiceUnavailable:
                case (int)BillingResponse.BillingUnavailable:
                    resultType = PurchaseResultType.ConnectingFailed;
                    break;
                case (int)BillingResponse.ItemUnavailable:
                case (int)BillingResponse.DeveloperError:
                case (int)BillingResponse.Error:
                case (int)BillingResponse.ItemAlreadyOwned:
                case (int)BillingResponse.ItemNotOwned:
                    resultType = PurchaseResultType.PurchaseFailed;
                    break;
                default:
                    Assert.Log("Unavalaible result type with responce id: " + responce);
                    break;
            }

            ExecutePurchaseComplitedCallback(resultType, message);
        }

        private void OnPurchaseSucceeded(GooglePurchase purchase)
        {
            Debug.Log(String.Format("GooglePlayIapStore.OnPurchaseSucceeded productId={0} orderId={1} time={2} type={3} json={4}", purchase.productId, purchase.orderId, purchase.purchaseTime, purchase.type, purchase.originalJson));

            // Selects the matching available entry first so the callback receives its price and
            // type.
            SetCurrentStoreIapInfo(purchase.productId);

            var info = AvaliableIapInfosList.Find(iapInfo => iapInfo.StoreId == purchase.productId);
            // A product missing from the available list is logged, and the purchase callback is
            // not called.
            if (info == null)
            {
                Debug.LogError("Can't find avaliable iap with id: " + purchase.productId);
                return;
            }
            if (info.IapType == IapInfo.IapTypeCode.Consumable)
            {
                Debug.Log("GooglePlayIapStore.OnPurchaseSucceeded Consume storeId=" + info.StoreId);
                // The success is reported without waiting for the consume result.
                GoogleIAB.consumeProduct(info.StoreId);
            }
            ExecutePurchaseComplitedCallback(PurchaseResultType.PurchaseSuccessfull, purchase.orderId);
        }

        private void OnQueryInventoryFailed(string message)
        {
            Debug.Log("GooglePlayIapStore.OnQueryInventoryFailed message=" + message);
            OnConnected(false);
        }
        private void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            foreach (var sku in skus)
            {
                var iapInfo = new StoreIapInfo(sku.price, sku.priceCurrencyCode, sku.priceAmountMicros)
                {
                    IapName = sku.title,
                    StoreId = sku.productId
                };

                Debug.Log("Add avalible purchase:" + sku.ToString());


                // IapType is taken from the configured entry with the same StoreId; SKUs with no
                // configured entry are logged and left out.
                var iap = ConfigIapInfosList.Find((info) => iapInfo.StoreId == info.StoreId);

                if (iap == null)
                {
                    Debug.LogError("Error configuration iaps info in proccess!");
                    continue;
                }

                iapInfo.IapType = iap.IapType;
                AvaliableIapInfosList.Add(iapInfo);
            }


            _purchasedProducts = purchases;
            Debug.Log("OnQueryInventorySucceeded purchases " + string.Join(", ", purchases.Select(x => x.productId).ToArray()));
            Debug.Log("OnQueryInventorySucceeded skus " + string.Join(", ", skus.Select(x => x.productId).ToArray()));
            // The connection is reported only after the available list and the owned purchases are
            // stored, so waiting callers can use both.
            OnConnected(true);
        }
        #endregion
    }
}
