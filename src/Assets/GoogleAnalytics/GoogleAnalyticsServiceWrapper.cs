/*
 * Sends the game's analytics events to a GoogleAnalyticsV4 component on the same object. Each game
 * event becomes one event hit, with a category, an action and, where given, a label, custom
 * metrics or custom dimensions. Awake gets the component, starts a session and adds this instance
 * to the service locator's list of analytics services. Awake must run before any event method,
 * because every method uses the component found there. Most methods also write a debug log line
 * before sending, and each builds a new EventHitBuilder per call.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace Assets.GoogleAnalytics
{
    /// <summary>
    /// Unity adds a GoogleAnalyticsV4 when this component is added, so GetComponent in Awake finds
    /// one.
    /// </summary>
    [RequireComponent(typeof(GoogleAnalyticsV4))]
    public class GoogleAnalyticsServiceWrapper : MonoBehaviour, Game.Scripts.Services.AnalyticService.IAnalyticsService
    {
        /// <summary>
        /// Null until Awake runs, so any event method called before then throws a
        /// NullReferenceException.
        /// </summary>
        private GoogleAnalyticsV4 _googleAnalytics;

        public void Awake()
        {
            _googleAnalytics = gameObject.GetComponent<GoogleAnalyticsV4>();
            _googleAnalytics.StartSession();
            // Registration comes after StartSession, so the service is only reachable through the
            // locator once a session has been started.
            Game.Scripts.Services.ServicesLocator.AnalyticService.AnalyticsServices.Add(this);
        }
        
        public void ApplicationStarted()
        {
            Debug.Log("Send GA: ApplicationStarted ");
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("ApplicationState").SetEventAction("Started"));
        }

        /// <summary>
        /// The product id is the label, the transaction id goes in custom metric slot 1 and the
        /// date in slot 2. The date is formatted with the invariant culture so its text does not
        /// depend on the device locale.
        /// </summary>
        public void IapPurchased(string id, string transactionId, DateTime date, double price, string currencyCode)
        {
            Debug.Log("Send GA: Iap Purchased " + id);
            _googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Iap")
                .SetEventAction("Purchased")
                .SetEventLabel(id)
                .SetCustomMetric(1, transactionId)
                .SetCustomMetric(2, date.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Uses the same slots 1 and 2 as a purchase, so restored and purchased hits carry the same
        /// fields.
        /// </summary>
        public void IapRestored(string id, string originalTransactionId, DateTime originalPurchaseDate)
        {
            Debug.Log("Send GA: Iap Restored " + id);
            _googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Iap")
                .SetEventAction("Restored")
                .SetEventLabel(id)
                .SetCustomMetric(1, originalTransactionId)
                .SetCustomMetric(2, originalPurchaseDate.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The error text goes in custom metric slot 3, apart from the transaction slots 1 and 2.
        /// </summary>
        public void IapFailed(string id, string error)
        {
            Debug.Log("Send GA: Iap Failed " + id);
            _googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("Iap")
                .SetEventAction("Failed")
                .SetEventLabel(id)
                .SetCustomMetric(3, error));
        }

        public void HeartNumberChanged(int newValue, int modifier)
        {
            Debug.Log("Send GA: HeartNumberChanged " + modifier);
            // Only the modifier is sent, as the action text, so a change of -1 is reported with
            // action "-1".
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("HeartNumberChanged").SetEventAction(modifier.ToString()));
        }

        public void MilestoneAchieved(string achievementName)
        {
            Debug.Log("Send GA: Achievement Unlocked " + achievementName);
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Achievement").SetEventAction("Unlocked").SetEventLabel(achievementName));
        }

        public void LevelStart(string level)
        {
            Debug.Log("Send GA: LevelState Start " + level);
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("LevelState").SetEventAction("Start").SetEventLabel(level));
        }

        public void LevelComplete(string level, int stepsMade, int tries)
        {
            Debug.Log("Send GA: LevelState Complete " + level);
            // Steps and tries are sent as text in custom dimensions 4 and 5, so 12 steps and 3
            // tries give "12" and "3".
            _googleAnalytics.LogEvent(new EventHitBuilder()
                .SetEventCategory("LevelState")
                .SetEventAction("Complete")
                .SetEventLabel(level)
                .SetCustomDimension(4, stepsMade.ToString())
                .SetCustomDimension(5, tries.ToString()));
        }

        public void PlayerDies(string level)
        {
            Debug.Log("Send GA: PlayerState Dead " + level);
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("PlayerState").SetEventAction("Dead").SetEventLabel(level));
        }

        public void TutorialCompleted(string type)
        {
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Tutorial").SetEventAction("Completed"));
        }

        public void SocialShare()
        {
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Social").SetEventAction("Share"));
        }

        public void InviteFriends()
        {
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Social").SetEventAction("Invite"));
        }

        public void ShowVideoRequested()
        {
            _googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("Ads").SetEventAction("VideoRequested"));
        }
    }
}
