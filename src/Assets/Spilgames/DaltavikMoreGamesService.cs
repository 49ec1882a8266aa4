/*
 * Shows the Daltavik SDK's more apps screen through the game's more games interface. Awake
 * registers this component as the more games service. Each RequestMoreApps goes through
 * availability, then show, then finish. A more apps availability answer opens the screen and
 * starts listening for the finish, while a not-available answer raises Error.
 */
using System;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.Services.MoreGamesService;
using DaltavikGames.Unity;
using DaltavikGames.Unity.Implementations;
using DaltavikGames.Unity.Utils;
using UnityEngine;

namespace Assets.Spilgames
{
    [RequireComponent(typeof(Daltavik))]
    public class DaltavikMoreGamesService : MonoBehaviour, IMoreGamesService
    {
        public event Action MoreAppsOpened, MoreAppsClosed, Error;

        public void Awake()
        {
            ServicesLocator.MoreGamesService.Service = this;
        }

        /// <summary>
        /// This listens on the same SDK availability events as DaltavikAdsService. Both handlers are
        /// added per request, and whichever more apps answer comes first removes both.
        /// </summary>
        public void RequestMoreApps()
        {
            Debug.Log("DaltavikMoreGamesService: RequestMoreApps");
            Daltavik.Instance.OnAdAvailable += InstanceOnOnAdAvailable;
            Daltavik.Instance.OnAdNotAvailable += InstanceOnOnAdNotAvailable;
            Daltavik.Instance.RequestMoreApps();
        }

        private void InstanceOnOnAdNotAvailable(enumAdType adType)
        {
            Debug.Log("DaltavikMoreGamesService: InstanceOnOnAdNotAvailable");
            // Answers for other ad types, such as reward video answers for DaltavikAdsService, are
            // skipped and keep both handlers attached.
            if (adType != enumAdType.MoreApps)
                return;
            Daltavik.Instance.OnAdAvailable -= InstanceOnOnAdAvailable;
            Daltavik.Instance.OnAdNotAvailable -= InstanceOnOnAdNotAvailable;
            Error.SafeInvoke();
        }

        private void InstanceOnOnAdAvailable(enumAdType adType)
        {
            Debug.Log("DaltavikMoreGamesService: InstanceOnOnAdAvailable");
            if (adType != enumAdType.MoreApps)
                return;
            Daltavik.Instance.OnAdAvailable -= InstanceOnOnAdAvailable;
            Daltavik.Instance.OnAdNotAvailable -= InstanceOnOnAdNotAvailable;
            // The finish handler is attached before PlayMoreApps runs, and MoreAppsOpened is
            // raised before the screen is played.
            Daltavik.Instance.OnAdFinished += InstanceOnOnAdFinished;
            MoreAppsOpened.SafeInvoke();
            Daltavik.Instance.PlayMoreApps();
        }

        private void InstanceOnOnAdFinished(DaltavikAdFinishedResponse response)
        {
            // The handler removes itself first, so one shown screen yields one MoreAppsClosed. It
            // does not check which ad finished.
            Daltavik.Instance.OnAdFinished -= InstanceOnOnAdFinished;
            MoreAppsClosed.SafeInvoke();
        }
    }
}
