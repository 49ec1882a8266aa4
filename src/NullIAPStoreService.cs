/*
 * IAP store service that talks to no store: after scheduled delays it reports a connection, a
 * successful purchase of whatever is asked for, and one fixed restored item. Init builds the
 * purchase list from the game's IAP configs at a price of 0 in USD. Init must run before
 * AvaliablePurchases or IsIAPAvaliable is used, because the list is null until then.
 * OnPurchaseRestored applies restores to the player profile by adding lives and unlocking
 * characters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.PrisaNor.Plugins;
using Assets.Game.Scripts.Services.IAPsStore;
using UnityEngine;


public class NullIAPStoreService : IIAPStoreService
{
    public event Action EventConnectToStoreStarted;
    public event Action<IapInfo> EventPurchaseStarted;
    public event Action EventRestoreStarted;
    public event Action<bool, List<StoreIapInfo>> EventConnectedToStore;
    public event Action<StoreIapInfo, PurchaseResultType> EventPurchaseComplited;
    public event Action<StoreIapInfo, PurchaseResultType> EventRestoreComplited;

    /// <summary>
    /// Always succeeds: after a delay argument of 5 the store is marked connected, and both
    /// listeners get true and the current list, the event first and then the callback.
    /// </summary>
    public void ConnectToStore(Action<bool, List<StoreIapInfo>> callback = null)
    {
        EventConnectToStoreStarted.SafeInvoke();
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            IsStoreConnected = true;
            EventConnectedToStore.SafeInvoke(IsStoreConnected, AvaliablePurchases);
            callback.SafeInvoke(IsStoreConnected, AvaliablePurchases);
        }, 5);
    }

    /// <summary>
    /// Resets the connection flag, so after a re-Init, ConnectToStore has to run again before
    /// IsStoreConnected is true. Each config becomes one item priced 0 with symbol "$" and code
    /// "USD", keeping its StoreId and IapType.
    /// </summary>
    public void Init(List<IapInfo> iapsConfigsList, string appID, string bundleId)
    {
        IsStoreConnected = false;
        AvaliablePurchases = new List<StoreIapInfo>();

        iapsConfigsList.ForEach(iapInfo =>
        {
            AvaliablePurchases.Add(new StoreIapInfo(0, "$", "USD")
            {
                StoreId = iapInfo.StoreId,
                IapType = iapInfo.IapType
            });
        });
    }

    public void DeInit()
    {
    }

    /// <summary>
    /// Every purchase succeeds after the delay. The reported item is built from the request rather
    /// than looked up in AvaliablePurchases, so an id missing from the list still succeeds; nothing
    /// is granted to the player and no analytics is sent here.
    /// </summary>
    public void Purchase(IapInfo iapInfo, Action<StoreIapInfo, PurchaseResultType> callback)
    {
        EventPurchaseStarted.SafeInvoke(iapInfo);

        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            var storeIapInfo = new StoreIapInfo(0, "$", "USD")
            {
                StoreId = iapInfo.StoreId,
                IapType = iapInfo.IapType
            };
            Debug.Log("NullIAPStoreService: Purchase");
            EventPurchaseComplited.SafeInvoke(storeIapInfo, PurchaseResultType.PurchaseSuccessfull);
            callback.SafeInvoke(storeIapInfo, PurchaseResultType.PurchaseSuccessfull);
        }, 5);
    }

    public void RestorePurchases(Action<bool> callback)
    {
        EventRestoreStarted.SafeInvoke();
        // The restore ignores the configured purchases and always reports the single id
        // shaman_character. The profile update runs after the event and callback, and it is passed
        // PurchaseSuccessfull rather than the PurchaseRestored the listeners saw.
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            var iapRestoredInfo = new StoreIapInfo {StoreId = "shaman_character"};
            EventRestoreComplited.SafeInvoke(iapRestoredInfo, PurchaseResultType.PurchaseRestored);
            callback.SafeInvoke(true);
            OnPurchaseRestored(iapRestoredInfo,PurchaseResultType.PurchaseSuccessfull); 
        }, 2, false);
    }

    /// <summary>
    /// The lives and character lookups run independently, so an id listed under both lives and
    /// characters gets both rewards.
    /// </summary>
    private void OnPurchaseRestored(StoreIapInfo restoredIapInfo, PurchaseResultType resultType)
    {
        Debug.Log("OnPurchaseRestored " + restoredIapInfo.StoreId + " " + resultType);

        if (resultType != PurchaseResultType.PurchaseRestored && resultType != PurchaseResultType.PurchaseSuccessfull)
        {
            return;
        }
        
        var container =
            Assets.Game.Scripts.Services.ServicesLocator.GameStorageService.GameSettings.GetContainer<IAPsSettingsContainer>();

        var livesIAPInfo =
            container.LivesIAPsConfigs.Find(iapInfo => iapInfo.StoreId == restoredIapInfo.StoreId);

        if (livesIAPInfo != null)
        {
            var gameSessionDataContainer =
                Assets.Game.Scripts.Services.ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();

            // Lives are added on every call with no check for an earlier restore, so each restore
            // of a lives item adds PurchasedLives again; for example, 3 lives plus a pack of 5
            // gives 8.
            gameSessionDataContainer.LivesNumber += livesIAPInfo.PurchasedLives;

            // Analytics receives the new total and the amount added, both cast to int.
            Assets.Game.Scripts.Services.ServicesLocator.AnalyticService.HeartNumberChanged((int)Assets.Game.Scripts.Services.ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber, (int)livesIAPInfo.PurchasedLives);
        }
        
        var characterIAPInfo =
            container.CharactersIAPsConfigs.Find(iapInfo => iapInfo.StoreId == restoredIapInfo.StoreId);

        if (characterIAPInfo != null)
        {
            var openedCharactersIDsList =
                Assets.Game.Scripts.Services.ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>()
                    .OpenedCharactersIDsList;

            // The character id is added and its achievements restored only when no opened id
            // matches it as text, so repeated restores do not duplicate it.
            if (openedCharactersIDsList.All(x=>x.ToString() != characterIAPInfo.PurchasedProductGameId.ToString()))
            {
                Debug.Log("OnPurchaseRestored openCharater "+ characterIAPInfo.PurchasedProductGameId);
                openedCharactersIDsList.Add(characterIAPInfo.PurchasedProductGameId);
                Assets.Game.Scripts.Services.ServicesLocator.AchivementService.RestoreAchievementByCharacterId(characterIAPInfo.PurchasedProductGameId);
            }
        }
    }

    public bool IsIAPAvaliable(string iapId)
    {
        var iapInfo = AvaliablePurchases.Find(x => x.StoreId == iapId);
        return iapInfo != null;
    }

    public List<StoreIapInfo> AvaliablePurchases { get; private set; }
    public bool IsStoreConnected { get; private set; }

    public string ApplicationID { get { return string.Empty; } }
    public string BundleID { get { return string.Empty; } }
    public string ApplicationURI { get { return string.Empty; } }
}
