// Stands in for the Daltavik SDK (DaltavikGames.Unity, .Implementations, .Utils): the Daltavik component with its ad
// events and Send* analytics calls. Analytics calls print the event (Debug.Log). Ads answer on the next frame that no
// ad is available, unless a test has called SetNextVideoRewarded(true): then the video is available and, when played,
// starts and finishes with a reward on the next frame. More apps has nothing to show, unless a test has called
// SetNextMoreAppsShown(true): then the overlay is available and, when played, starts and is closed on the next frame. No
// user id. Leaves out the SDK's other ad types, configuration and networking.
using System;
using DaltavikGames.Unity.Implementations;
using DaltavikGames.Unity.Utils;
using UnityEngine;

namespace DaltavikGames.Unity.Utils
{
    public enum enumAdType
    {
        RewardVideo,
        MoreApps
    }
}

namespace DaltavikGames.Unity.Implementations
{
    public class DaltavikAdFinishedResponse
    {
        public string reason;
        public object reward;
    }
}

namespace DaltavikGames.Unity
{
    public class Daltavik : MonoBehaviour
    {
        private static Daltavik _instance;
        private static bool _isNextVideoRewarded;
        private static bool _isNextMoreAppsShown;

        public event Action OnAdStarted;
        public event Action<DaltavikAdFinishedResponse> OnAdFinished;
        public event Action<enumAdType> OnAdAvailable;
        public event Action<enumAdType> OnAdNotAvailable;

        /// <summary>
        /// The component of the prefab; made on its own object when none is awake yet.
        /// </summary>
        public static Daltavik Instance
        {
            get
            {
                if (_instance == null)
                {
                    var sdkObject = new GameObject("Daltavik");
                    DontDestroyOnLoad(sdkObject);
                    _instance = sdkObject.AddComponent<Daltavik>();
                }
                return _instance;
            }
        }

        /// <summary>
        /// For tests only: makes the next reward video available and rewarded (true), or unavailable as usual (false).
        /// </summary>
        public static void SetNextVideoRewarded(bool isRewarded)
        {
            _isNextVideoRewarded = isRewarded;
        }

        /// <summary>
        /// For tests only: makes the next more-apps overlay available and shown (true), or nothing to show as usual (false).
        /// </summary>
        public static void SetNextMoreAppsShown(bool isShown)
        {
            _isNextMoreAppsShown = isShown;
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        public string GetDaltavikUID()
        {
            return null;
        }

        public void SendrequestRewardVideoEvent()
        {
            Print("requestRewardVideo");
            bool isAvailable = _isNextVideoRewarded;
            PluginCallbacks.NextFrame(() => (isAvailable ? OnAdAvailable : OnAdNotAvailable)?.Invoke(enumAdType.RewardVideo));
        }

        public void PlayVideo()
        {
            if (!_isNextVideoRewarded)
            {
                Debug.LogWarning("Daltavik: no video to play");
                return;
            }
            _isNextVideoRewarded = false;
            Print("playVideo (test: played to its end)");
            OnAdStarted?.Invoke();
            PluginCallbacks.NextFrame(() => OnAdFinished?.Invoke(new DaltavikAdFinishedResponse { reason = "close", reward = "reward" }));
        }

        public void RequestMoreApps()
        {
            Print("requestMoreApps");
            bool isAvailable = _isNextMoreAppsShown;
            PluginCallbacks.NextFrame(() => (isAvailable ? OnAdAvailable : OnAdNotAvailable)?.Invoke(enumAdType.MoreApps));
        }

        public void PlayMoreApps()
        {
            if (!_isNextMoreAppsShown)
            {
                Debug.LogWarning("Daltavik: no more apps to show");
                return;
            }
            _isNextMoreAppsShown = false;
            Print("playMoreApps (test: shown, then closed)");
            OnAdStarted?.Invoke();
            PluginCallbacks.NextFrame(() => OnAdFinished?.Invoke(new DaltavikAdFinishedResponse { reason = "close" }));
        }

        public void SendCustomEvent(string eventName) { Print(eventName); }
        public void SendiapPurchasedEvent(string skuId, string transactionId, string purchaseDate) { Print("iapPurchased", skuId, transactionId, purchaseDate); }
        public void SendiapRestoredEvent(string skuId, string originalTransactionId, string originalPurchaseDate) { Print("iapRestored", skuId, originalTransactionId, originalPurchaseDate); }
        public void SendiapFailedEvent(string error, string skuId) { Print("iapFailed", error, skuId); }
        public void SendmilestoneAchievedEvent(string name) { Print("milestoneAchieved", name); }
        public void SendlevelStartEvent(string level) { Print("levelStart", level); }
        public void SendlevelCompleteEvent(string level) { Print("levelComplete", level); }
        public void SendplayerDiesEvent(string level) { Print("playerDies", level); }

        public void SendwalletUpdateEvent(string newValue, string modifier, string third, string currency, string fifth)
        {
            Print("walletUpdate", newValue, modifier, third, currency, fifth);
        }

        private static void Print(string eventName, params string[] values)
        {
            Debug.Log("Daltavik: event " + eventName + (values.Length > 0 ? " " + string.Join(", ", values) : ""));
        }
    }
}
