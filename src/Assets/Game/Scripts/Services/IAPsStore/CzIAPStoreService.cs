/*
 * Fronts the in-app store chosen for the build target: the constructor picks an IapStoreBase once,
 * and every connect, purchase and restore call is forwarded to it. Around each forwarded call the
 * service raises a Started event. In the store's callback it then hands the result to the caller's
 * callback, sends an analytics entry and raises the matching Completed or Connected event.
 * Restored non-consumable items also unlock the matching character in the player profile through
 * OnPurchaseRestored. Init and DeInit pass straight through, and AvaliablePurchases,
 * IsStoreConnected and the id properties read directly from the wrapped store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.PrisaNor.Plugins;
using Assets.PrisaNor.Plugins.InAppStores;
using Assets.Game.Scripts.Services.IAPsStore;
using UnityEngine;


namespace Assets.Game.Scripts.Services.IAPsStore
{
    public class CzIapStoreService : IIAPStoreService
    {
        public event Action EventConnectToStoreStarted;
        public event Action<IapInfo> EventPurchaseStarted;
        public event Action EventRestoreStarted;
        public event Action<bool, List<StoreIapInfo>> EventConnectedToStore;
        public event Action<StoreIapInfo, PurchaseResultType> EventPurchaseComplited;
        public event Action<StoreIapInfo, PurchaseResultType> EventRestoreComplited;

        /// <summary>
        /// Chosen once in the constructor and never replaced, so the store type is fixed for the
        /// life of this service.
        /// </summary>
        private readonly IapStoreBase _currentIapStore;

        public CzIapStoreService()
        {
            // CurrentStoreType throws ArgumentOutOfRangeException for a build target it has no
            // case for, and GetStoreByType throws for a store type it has no case for; either
            // exception escapes the constructor.
            _currentIapStore = GetStoreByType(CurrentStoreType);
        }

        /// <summary>
        /// Reports the outcome through both the optional callback and EventConnectedToStore; on
        /// success the list passed is AvaliablePurchases, on failure it is null.
        /// </summary>
        public void ConnectToStore(Action<bool, List<StoreIapInfo>> callback = null)
        {
            // With no network the wrapped store is never contacted and the failure is reported at
            // once, without raising EventConnectToStoreStarted.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Store connection error: NetworkReachability.NotReachable");
                EventConnectedToStore.SafeInvoke(false, null);
                callback.SafeInvoke(false, null);
                return;
            }

            // An existing connection is reused: both listeners get true and the current purchase
            // list, and no new connection is started.
            if (IsStoreConnected)
            {
                Debug.Log("Store is already connected");
                EventConnectedToStore.SafeInvoke(true, AvaliablePurchases);
                callback.SafeInvoke(true, AvaliablePurchases);
                return;
            }

            EventConnectToStoreStarted.SafeInvoke();
            _currentIapStore.ConnectToStore(isSuccessfull =>
            {
                Debug.Log("Connecting to current store callback eith success=" + isSuccessfull);
                if (isSuccessfull)
                {
                    callback.SafeInvoke(true, AvaliablePurchases);
                    // Clearing the captured callback means that if the store reports success more
                    // than once, the caller is told only the first time, while the event still
                    // fires each time.
                    callback = null;
                    EventConnectedToStore.SafeInvoke(true, AvaliablePurchases);
                }
                else
                {
                    EventConnectedToStore.SafeInvoke(false, null);
                    callback.SafeInvoke(false, null);
                }
            });
        }

        public void Init(List<IapInfo> iapsConfigsList, string applicationId, string bundleId)
        {
            _currentIapStore.Init(iapsConfigsList, applicationId, bundleId);
        }

        public void DeInit()
        {
            _currentIapStore.DeInit();
        }

        public void Purchase(IapInfo iapInfo, Action<StoreIapInfo, PurchaseResultType> callback)
        {
            // The store's result goes first to the caller's callback, then to analytics, then to
            // EventPurchaseComplited.
            EventPurchaseStarted.SafeInvoke(iapInfo);
            _currentIapStore.Purchase(iapInfo,
                (storeIapInfo, result, message) =>
                {
                    callback.SafeInvoke(storeIapInfo, result);
                    // Nulling the captured callback limits the caller to one notification even if
                    // the store calls back repeatedly; analytics and the event are not limited
                    // this way.
                    callback = null;
                    switch (result)
                    {
                        case PurchaseResultType.PurchaseSuccessfull:
                            // Analytics gets the store id, the store's message, local time from
                            // DateTime.Now, and the price and currency code taken from the store
                            // item.
                            ServicesLocator.AnalyticService.IapPurchased(storeIapInfo.StoreId, message, DateTime.Now, storeIapInfo.Price, storeIapInfo.CurrencyCode);
                            break;
                        case PurchaseResultType.PurchaseRestored:
                            ServicesLocator.AnalyticService.IapRestored(storeIapInfo.StoreId, message, DateTime.Now);
                            break;
                        // A cancel is not sent to analytics but still reaches the callback and the
                        // event.
                        case PurchaseResultType.PurchaseCanceled:
                            break;
                        case PurchaseResultType.ConnectingFailed:
                        case PurchaseResultType.PurchaseFailed:
                            ServicesLocator.AnalyticService.IapFailed(storeIapInfo.StoreId, message);
                            break;
                        default:
                            // A result outside the five handled values throws inside the store
                            // callback, after the caller's callback has already run and before the
                            // event fires.
                            throw new ArgumentOutOfRangeException("result", result, null);
                    }
                    EventPurchaseComplited.SafeInvoke(storeIapInfo, result);
                });
        }

        /// <summary>
        /// The boolean callback is handed to the wrapped store untouched; this service handles only
        /// the lambda, which receives one item and its result per call.
        /// </summary>
        public void RestorePurchases(Action<bool> callback)
        {
            EventRestoreStarted.SafeInvoke();

            _currentIapStore.RestorePurchases((storeIapInfo, result, message) =>
            {
                // Consumable items are dropped here entirely: no unlock, no analytics and no
                // EventRestoreComplited.
                if (storeIapInfo.IapType == IapInfo.IapTypeCode.Consumable)
                {
                    return;
                }

                OnPurchaseRestored(storeIapInfo, result);

                switch (result)
                {
                    // During a restore, a plain success is logged as a restore, so both values go
                    // to IapRestored.
                    case PurchaseResultType.PurchaseSuccessfull:
                    case PurchaseResultType.PurchaseRestored:
                        ServicesLocator.AnalyticService.IapRestored(storeIapInfo.StoreId, message, DateTime.Now);
                        break;
                    case PurchaseResultType.PurchaseFailed:
                    case PurchaseResultType.ConnectingFailed:
                        ServicesLocator.AnalyticService.IapFailed(storeIapInfo.StoreId, message);
                        break;
                    // There is no default branch, so an unknown result skips analytics but still
                    // raises EventRestoreComplited.
                    case PurchaseResultType.PurchaseCanceled:
                        break;
                }
                EventRestoreComplited.SafeInvoke(storeIapInfo, result);
            }, callback);
        }

        /// <summary>
        /// Only restored or successful results change the profile. The item is matched by StoreId
        /// against the first entry in CharactersIAPsConfigs, and an item with no character config
        /// changes nothing.
        /// </summary>
        private void OnPurchaseRestored(StoreIapInfo restoredIapInfo, PurchaseResultType resultType)
        {
            Debug.Log("OnPurchaseRestored " + restoredIapInfo.StoreId + " " + resultType);

            if (resultType != PurchaseResultType.PurchaseRestored && resultType != PurchaseResultType.PurchaseSuccessfull)
            {
                return;
            }

            var container =
                ServicesLocator.GameStorageService.GameSettings.GetContainer<IAPsSettingsContainer>();

            var characterIAPInfo =
                container.CharactersIAPsConfigs.Find(iapInfo => iapInfo.StoreId == restoredIapInfo.StoreId);

            if (characterIAPInfo != null)
            {
                var openedCharactersIDsList =
                    ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>()
                        .OpenedCharactersIDsList;

                // IDs are compared through ToString, and the character is added only when no
                // opened ID has the same text. Restoring the same item twice therefore neither
                // duplicates the ID nor restores its achievements again.
                if (openedCharactersIDsList.All(x => x.ToString() != characterIAPInfo.PurchasedProductGameId.ToString()))
                {
                    Debug.Log("OnPurchaseRestored openCharater " + characterIAPInfo.PurchasedProductGameId);
                    openedCharactersIDsList.Add(characterIAPInfo.PurchasedProductGameId);
                    ServicesLocator.AchivementService.RestoreAchievementByCharacterId(characterIAPInfo.PurchasedProductGameId);

                }
            }
        }

        public bool IsIAPAvaliable(string iapId)
        {
            // Linear search by StoreId over the wrapped store's list; true means the store listed
            // the id, not that it was bought.
            var iapInfo = AvaliablePurchases.Find(x => x.StoreId == iapId);
            return iapInfo != null;
        }

        public List<StoreIapInfo> AvaliablePurchases
        {
            get { return _currentIapStore.AvaliablePurchases; }
        }

        public bool IsStoreConnected
        {
            get { return _currentIapStore.IsStoreConnected; }
        }

        public string ApplicationID
        {
            get { return _currentIapStore.ApplicationId; }
        }

        public string BundleID
        {
            get { return _currentIapStore.BundleId; }
        }

        public string ApplicationURI
        {
            get { return _currentIapStore.ApplicationUri; }
        }

        /// <summary>
        /// Maps Config.BuildTarget to a store: UnityEditor gives EditorStore, Android gives
        /// GooglePlayStore and Ios gives IOSStore; any other target throws.
        /// </summary>
        public StoreType CurrentStoreType
        {
            get
            {
                switch (Config.BuildTarget)
                {
                    case Config.BuildTargetType.UnityEditor:
                        return StoreType.EditorStore;
                    case Config.BuildTargetType.Android:
                        return StoreType.GooglePlayStore;
                    case Config.BuildTargetType.Ios:
                        return StoreType.IOSStore;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Builds a new store object for EditorStore or GooglePlayStore; any other type throws
        /// ArgumentOutOfRangeException naming the parameter.
        /// </summary>
        static private IapStoreBase GetStoreByType(StoreType type)
        {
            switch (type)
            {
                case StoreType.EditorStore:
                    return new EditorInAppStore();
                case StoreType.GooglePlayStore:
                    return new GooglePlayIapStore();
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
