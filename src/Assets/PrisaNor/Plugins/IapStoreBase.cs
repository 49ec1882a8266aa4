/*
 * Holds the shared flow of an in-app store. Subclasses supply the platform calls through the Start
 * hooks and report back through OnConnected, ExecutePurchaseComplitedCallback and the OnInit
 * queue. Init must run first: it resets the flags, subscribes to store events and starts platform
 * init, which a subclass ends by clearing IsIniting, setting IsCanMakePaiments and running the
 * queued OnInit actions. ConnectToStore waits for init if needed and then starts one connection at
 * a time, while Purchase and RestorePurchases connect first and call themselves again once
 * connected. Only one purchase callback and one CurrentStoreIapInfo are held at a time, so each
 * new Purchase or RestorePurchases replaces the previous ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.PrisaNor.Plugins
{
    public abstract class IapStoreBase
    {
        /// <summary>
        /// Subclasses fill this while connecting with the products the store reports;
        /// SetCurrentStoreIapInfo looks results up here.
        /// </summary>
        protected List<StoreIapInfo> AvaliableIapInfosList;
        public List<StoreIapInfo> AvaliablePurchases
        {
            get { return AvaliableIapInfosList; }
        }
        public string ApplicationId { get; private set; }
        public string BundleId { get; private set; }
        /// <summary>
        /// Actions waiting for platform init to end. ConnectToStore adds to it while IsIniting is
        /// true, and subclasses run and clear it when init ends.
        /// </summary>
        protected List<Action> OnInit = new List<Action>();
        public bool IsStoreConnected { get; protected set; }
        public virtual bool IsCanMakePaiments { get; protected set; }
        protected bool IsConnecting { get; set; }
        protected bool IsIniting { get; set; }
        /// <summary>
        /// The configured products passed to Init; subclasses read their StoreId and IapType to
        /// query and classify store products.
        /// </summary>
        protected List<IapInfo> ConfigIapInfosList;
        /// <summary>
        /// The product that the next ExecutePurchaseComplitedCallback passes to its callback.
        /// </summary>
        protected StoreIapInfo CurrentStoreIapInfo;
        private Action<bool> _onConnectingComplitedCallback;
        private Action<StoreIapInfo, PurchaseResultType, string> _onPurchaseComplitedCallback;
        protected Action<bool> OnRestoringCompleted;
        public abstract string ApplicationUri { get; }

        protected IapStoreBase()
        {
            //Do nothing
        }

        /// <summary>
        /// Initialize when game starts
        /// </summary>
        public void Init(List<IapInfo> configIapInfosList, string applocationId, string bundleId)
        {
            Debug.Log("IapStoreBase.Init");
            IsConnecting = IsCanMakePaiments = IsStoreConnected = false;
            IsIniting = true;
            ConfigIapInfosList = configIapInfosList;
            AvaliableIapInfosList = new List<StoreIapInfo>();
            SubscribeToStoreEvents();
            // StartInitStore runs before ApplicationId and BundleId are assigned, so an override
            // sees their previous values, which are null on the first Init.
            StartInitStore(configIapInfosList);
            ApplicationId = applocationId;
            BundleId = bundleId;
        }

        /// <summary>
        /// De initialize when game exits
        /// </summary>
        public void DeInit()
        {
            Debug.Log("IapStoreBase.DeInit");
            _onConnectingComplitedCallback = null;
            _onPurchaseComplitedCallback = null;
            OnRestoringCompleted = null;
            UnsubscribeFromStoreEvents();
            StartDeinitStore();
        }

        protected virtual void StartConnectingToStore()
        {
            Debug.Log("IapStoreBase.StartConnectingToStore");
        }

        protected virtual void StartDeinitStore()
        {
            Debug.Log("IapStoreBase.StartDeinitStore");
        }

        protected virtual void StartInitStore(List<IapInfo> configIapInfosList)
        {
            Debug.Log("IapStoreBase.StartInitStore");
        }

        protected virtual void StartPurchasing(string purchaseId)
        {
            Debug.Log("IapStoreBase.StartPurchasing id=" + purchaseId);
        }

        protected virtual void StartRestoringPurchases()
        {
            Debug.Log("IapStoreBase.StartRestoringPurchases");
        }
        /// <summary>
        /// Connect to store
        /// </summary>
        /// <param name="callback">Successful connection status</param>
        public void ConnectToStore(Action<bool> callback)
        {
            Debug.Log("IapStoreBase.ConnectToStore");

            // While init is still running, the call is queued and re-run from the top when init
            // ends, so it then sees the final IsCanMakePaiments. Once init is over without payment
            // support, the callback gets false at once.
            if (!IsCanMakePaiments)
            {
                if (IsIniting)
                {
                    OnInit.Add(() =>
                    {
                        ConnectToStore(callback);
                    });
                    return;
                }
                else
                {
                    callback.SafeInvoke(false);
                    Debug.Log("IapStoreBase.Purchase !IsCanMakePaiments && !IsIniting");
                    return;
                }
            }

            if (IsStoreConnected)
            {
                callback.SafeInvoke(true);
                return;
            }
            // A second caller during an ongoing connect is added to the held callback, so it gets
            // the same result.
            if (IsConnecting)
            {
                _onConnectingComplitedCallback += callback;
                return;
            }
            // The held connect callback is cleared after it fires.
            _onConnectingComplitedCallback = callback;
            IsConnecting = true;
            StartConnectingToStore();
        }

        /// <summary>
        /// Make purchase
        /// </summary>
        /// <param name="iapInfo">purchased iap</param>
        /// <param name="callback"></param>
        public void Purchase(IapInfo iapInfo, Action<StoreIapInfo, PurchaseResultType, string> callback)
        {
            Debug.Log("IapStoreBase.Purchase id=" + iapInfo.StoreId);
            // Stored before the connection check so that a failed connect can report
            // ConnectingFailed to this callback through ExecutePurchaseComplitedCallback.
            _onPurchaseComplitedCallback = callback;
            CurrentStoreIapInfo = new StoreIapInfo
            {
                StoreId = iapInfo.StoreId,
                IapType = iapInfo.IapType
            };
            if (!IsStoreConnected)
            {
                Debug.Log("IapStoreBase.Purchase: Store haven't been connected");
                ConnectToStore(isSuccess =>
                {
                    if (isSuccess)
                    {
                        // The repeat call stores the callback and product again and, now
                        // connected, goes straight to StartPurchasing.
                        Purchase(iapInfo, callback);
                    }
                    else
                    {
                        ExecutePurchaseComplitedCallback(PurchaseResultType.ConnectingFailed, "Store isn't connected");
                    }
                });
                return;
            }
            StartPurchasing(iapInfo.StoreId);
        }

        /// <summary>
        /// Method for restoring purchased non consumble iaps
        /// </summary>
        /// <param name="productRestoredCallback">Restored product callback</param>
        /// <param name="restoringComplete">Callback for restoring completed </param>
        public virtual void RestorePurchases(Action<StoreIapInfo, PurchaseResultType, string> productRestoredCallback, Action<bool> restoringComplete)
        {
            Debug.Log("IapStoreBase.RestorePurchases");
            if (!IsStoreConnected)
            {
                Debug.Log("IapStoreBase.RestorePurchases: Connect to store");
                ConnectToStore(isSuccess =>
                {
                    if (isSuccess)
                    {
                        RestorePurchases(productRestoredCallback, restoringComplete);
                    }
                    else
                    {
                        Debug.Log("IapStoreBase.RestorePurchases: Connect to store unsuccessfull");
                        restoringComplete.SafeInvoke(false);
                    }
                });
                return;
            }
            // Restored products are reported one by one through the purchase callback. Subclasses
            // set CurrentStoreIapInfo for each product before each report, starting from the blank
            // entry here.
            _onPurchaseComplitedCallback = productRestoredCallback;
            CurrentStoreIapInfo = new StoreIapInfo();
            OnRestoringCompleted = restoringComplete;
            StartRestoringPurchases();
        }

        /// <summary>
        /// Method for call when purchase complited and return result purchase info
        /// </summary>
        /// <param name="result">Purchase result</param>
        /// <param name="message">Message about result. If don't have message can be null</param>
        protected void ExecutePurchaseComplitedCallback(PurchaseResultType result, string message)
        {
            Debug.Log("IapStoreBase.ExecutePurchaseComplitedCallback " + result + " " + message);
            _onPurchaseComplitedCallback.SafeInvoke(CurrentStoreIapInfo, result, message);
        }

        public void SetCurrentStoreIapInfo(string storeId)
        {
            if (AvaliableIapInfosList != null)
            {
                // Matches on StoreId; for example, a purchase of "pack1" reports the listed entry
                // with its price and type. An unknown id gets a bare entry with only StoreId set,
                // plus an error log.
                var iapInfo = AvaliableIapInfosList.Find(x => x.StoreId == storeId);
                if (iapInfo != null)
                {
                    CurrentStoreIapInfo = iapInfo;
                    return;
                }
            }
            CurrentStoreIapInfo = new StoreIapInfo { StoreId = storeId };
            Debug.LogError(storeId + " not found in AvaliableIapInfosList");
        }

        protected void OnConnected(bool isConnected)
        {
            if (AvaliableIapInfosList != null && AvaliableIapInfosList.Count > 0)
            {
                Debug.Log("Store connected. Avalible iaps: " + string.Join(" ", AvaliableIapInfosList.Select(x => x.StoreId).ToArray()));
            }
            // Flags are updated before the callback fires, so a callback that calls ConnectToStore
            // or Purchase again sees the new state. After success it returns at once; after
            // failure it may start a fresh connection.
            IsConnecting = false;
            IsStoreConnected = isConnected;
            ExecuteConnectingComplitedCallback(isConnected);
        }

        /// <summary>
        /// Подписка на события магназина
        /// </summary>
        protected virtual void SubscribeToStoreEvents()
        {
            Debug.Log("IapStoreBase.SubscribeToStoreEvents");
        }

        /// <summary>
        /// Отписка от событий магназина
        /// </summary>
        protected virtual void UnsubscribeFromStoreEvents()
        {
            Debug.Log("IapStoreBase.UnsubscribeFromStoreEvents");
        }

        private void ExecuteConnectingComplitedCallback(bool isConnected)
        {
            _onConnectingComplitedCallback.SafeInvoke(isConnected);
            _onConnectingComplitedCallback = null;
        }



    }
}
