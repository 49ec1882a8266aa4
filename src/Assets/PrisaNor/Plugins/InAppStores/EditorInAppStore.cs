/*
 * Simulates a store inside the editor without contacting any service. Init finishes at once, and
 * connecting lists every configured product at price 0, then reports success after one second
 * through DelaysManager. A purchase succeeds after three seconds, and a restore reports one fixed
 * product.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Assets.PrisaNor.Plugins.InAppStores
{
    public class EditorInAppStore : IapStoreBase
    {
        public override string ApplicationUri
        {
            get { return "https://www.google.com"; }
        }
        protected override void StartInitStore(List<IapInfo> configIapInfosList)
        {
            base.StartInitStore(configIapInfosList);

            // Init finishes synchronously here, so queued actions run immediately, with
            // payments already on.
            IsIniting = false;
            IsCanMakePaiments = true;
            foreach (var callback in OnInit)
            {
                callback.SafeInvoke();
            }
            OnInit.Clear();
        }

        protected override void StartConnectingToStore()
        {
            base.StartConnectingToStore();

            // Each entry uses the (double, string, string) constructor, so FormattedPrice becomes
            // "0 $" and CurrencyCode becomes "USD".
            ConfigIapInfosList.ForEach(iapInfo => AvaliableIapInfosList.Add(new StoreIapInfo(0, "$", "USD")
            {
                StoreId = iapInfo.StoreId
            }));


            DelaysManager.Instance.ScheduleAction(() =>
            {
                OnConnected(true);
            }, 1f);
        }

        protected override void StartRestoringPurchases()
        {
            base.StartRestoringPurchases();
            // Unless a configured product has the id "testid", SetCurrentStoreIapInfo logs an
            // error and reports a bare entry with just that id.
            SetCurrentStoreIapInfo("testid");
            ExecutePurchaseComplitedCallback(PurchaseResultType.PurchaseRestored, "testTransaction");
            OnRestoringCompleted.SafeInvoke(true);
        }

        protected override void StartPurchasing(string purchaseId)
        {
            base.StartPurchasing(purchaseId);

            DelaysManager.Instance.ScheduleAction(() =>
            {
                ExecutePurchaseComplitedCallback(PurchaseResultType.PurchaseSuccessfull, "testTransaction");
            }, 3f);
        }
    }
}
