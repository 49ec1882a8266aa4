/*
 * Connects the Daltavik SDK to the game's video ads interface. Awake registers this component as
 * the ads service's video service and subscribes to ad start and finish for the component's
 * lifetime; those two events drive IsShoving and the opened, closed, dismiss and reward events.
 * ShowVideo starts a request, and the reward video availability answer either plays the video or
 * raises OnError.
 */
using System;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.Services.AdsService;
using DaltavikGames.Unity;
using DaltavikGames.Unity.Implementations;
using DaltavikGames.Unity.Utils;
using UnityEngine;

namespace Assets.Spilgames
{
    public class DaltavikAdsService : MonoBehaviour, IVideoAdsService
    {
        public event Action OnAdOpened, OnAdClosed, OnReward, OnDissmiss, OnError;
        public bool IsShoving { get; private set; }

        public void Awake()
        {
            ServicesLocator.AdsService.VideoService = this;
            Daltavik.Instance.OnAdStarted += InstanceOnOnAdStarted;
            Daltavik.Instance.OnAdFinished += InstanceOnOnAdFinished;
        }

        private void InstanceOnOnAdFinished(DaltavikAdFinishedResponse response)
        {
            // IsShoving is cleared before any event is raised, so close, dismiss and reward
            // handlers already see no ad showing. OnAdClosed fires on every finish, and dismiss
            // and reward are checked separately, so one response can raise both of them after the
            // close.
            IsShoving = false;
            OnAdClosed.SafeInvoke();
            if (response.reason == "dismiss")
                OnDissmiss.SafeInvoke();
            if (response.reward != null)
                OnReward.SafeInvoke();
        }

        private void InstanceOnOnAdStarted()
        {
            // OnAdOpened is raised before IsShoving is set, so its handlers still read false.
            OnAdOpened.SafeInvoke();
            IsShoving = true;
        }

        /// <summary>
        /// Each request adds both availability handlers, and whichever video answer arrives first
        /// removes both, so handlers don't pile up across requests.
        /// </summary>
        public void ShowVideo()
        {
            Debug.Log("DaltavikAdsService.ShowVideo - SendrequestRewardVideoEvent");
            Daltavik.Instance.OnAdAvailable += OnAdAvailable;
            Daltavik.Instance.OnAdNotAvailable += OnAdNotAvailable;
            // The handlers are subscribed before the request is sent, so an answer raised during
            // this call is still caught.
            Daltavik.Instance.SendrequestRewardVideoEvent();
        }

        private void OnAdNotAvailable(enumAdType adType)
        {
            Debug.Log("DaltavikAdsService.OnAdNotAvailable");
            // Answers for other ad types are ignored and leave both handlers attached until a
            // reward video answer arrives.
            if (adType != enumAdType.RewardVideo)
                return;
            Daltavik.Instance.OnAdAvailable -= OnAdAvailable;
            Daltavik.Instance.OnAdNotAvailable -= OnAdNotAvailable;
            OnError.SafeInvoke();
        }

        private void OnAdAvailable(enumAdType adType)
        {
            Debug.Log("DaltavikAdsService.OnAdAvailable - PlayVideo");
            if (adType != enumAdType.RewardVideo)
                return;
            Daltavik.Instance.OnAdAvailable -= OnAdAvailable;
            Daltavik.Instance.OnAdNotAvailable -= OnAdNotAvailable;
            Daltavik.Instance.PlayVideo();
        }
    }
}
