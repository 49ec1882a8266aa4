/*
 * Forwards game analytics calls to the Daltavik SDK. Awake adds this component to the analytic
 * service's collection of analytics services, and each interface method then logs what it sends
 * and makes one Daltavik.Instance call. Some events map to named SDK calls and others to custom
 * events named by a fixed string. Every SDK call sits in a try block whose catch logs a fixed
 * message and drops the exception, so an SDK failure never reaches the caller and its details are
 * not logged.
 */
using System;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.Services.AnalyticService;
using DaltavikGames.Unity;
using UnityEngine;

namespace Assets.Spilgames
{
    /// <summary>
    /// Unity adds a Daltavik component to this object if one is missing, while the calls below go
    /// through Daltavik.Instance.
    /// </summary>
    [RequireComponent(typeof(Daltavik))]
    public class DaltavikAnalyticsService : MonoBehaviour, IAnalyticsService
    {
        public void Awake()
        {
            // The component is added to a collection rather than assigned, so other services
            // registered there stay in place.
            ServicesLocator.AnalyticService.AnalyticsServices.Add(this);
        }

        public void ApplicationStarted()
        {
            Debug.Log("Send DaltavikAnalytics: ApplicationStarted");
            try
            {
                // ApplicationStarted, TutorialCompleted, SocialShare, InviteFriends and
                // ShowVideoRequested all use SendCustomEvent, each with its own method name as the
                // event string.
                Daltavik.Instance.SendCustomEvent("ApplicationStarted");
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void IapPurchased(string id, string transactionId, DateTime date, double price, string currencyCode)
        {
            Debug.Log("Send DaltavikAnalytics: iapPurchased " + id + " " + transactionId + " " + date.ToString("O"));
            try
            {
                // The date goes to the SDK as a round-trip "O" format string. price and
                // currencyCode are neither logged nor sent.
                Daltavik.Instance.SendiapPurchasedEvent(id, transactionId, date.ToString("O"));
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void IapRestored(string id, string originalTransactionId, DateTime originalPurchaseDate)
        {
            Debug.Log("Send DaltavikAnalytics: iapRestored " + id + " " + originalTransactionId + " " +
                      originalPurchaseDate.ToString("O"));
            try
            {
                // The original purchase date uses the same round-trip "O" format as IapPurchased.
                Daltavik.Instance.SendiapRestoredEvent(id, originalTransactionId, originalPurchaseDate.ToString("O"));
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void IapFailed(string id, string error)
        {
            Debug.Log("Send DaltavikAnalytics: iapFailed " + id + " " + error);

            try
            {
                // The SDK call takes the error first and the id second, the reverse of this
                // method's parameter order.
                Daltavik.Instance.SendiapFailedEvent(error, id);
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void HeartNumberChanged(int newValue, int modifier)
        {
            Debug.Log("Send DaltavikAnalytics: walletUpdate " + newValue + " " + modifier);
            try
            {
                // All values are sent as strings: newValue 5 and modifier -1 become "5" and "-1",
                // alongside the literal "Hearts" and two "0" strings from 0.ToString().
                Daltavik.Instance.SendwalletUpdateEvent(newValue.ToString(), modifier.ToString(), 0.ToString(), "Hearts",
                    0.ToString());
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void MilestoneAchieved(string achievementName)
        {
            Debug.Log("Send DaltavikAnalytics: milestoneAchieved " + achievementName);

            try
            {
                Daltavik.Instance.SendmilestoneAchievedEvent(achievementName);
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void LevelStart(string level)
        {
            Debug.Log("Send DaltavikAnalytics: levelStart " + level);
            try
            {
                Daltavik.Instance.SendlevelStartEvent(level);
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void LevelComplete(string level, int stepsMade, int tries)
        {
            Debug.Log("Send DaltavikAnalytics: levelComplete " + level + " " + stepsMade + " " + tries);
            try
            {
                // Only the level reaches the SDK; stepsMade and tries appear only in the log line.
                Daltavik.Instance.SendlevelCompleteEvent(level);
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void PlayerDies(string level)
        {
            Debug.Log("Send DaltavikAnalytics: playerDies " + level);
            try
            {
                Daltavik.Instance.SendplayerDiesEvent(level);
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void TutorialCompleted(string type)
        {
            Debug.Log("Send DaltavikAnalytics: TutorialCompleted");
            try
            {
                // The type argument is not used, so every tutorial completion sends the same
                // custom event name.
                Daltavik.Instance.SendCustomEvent("TutorialCompleted");
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void SocialShare()
        {
            Debug.Log("Send DaltavikAnalytics: SocialShare");
            try
            {
                Daltavik.Instance.SendCustomEvent("SocialShare");
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void InviteFriends()
        {
            Debug.Log("Send DaltavikAnalytics: InviteFriends");
            try
            {
                Daltavik.Instance.SendCustomEvent("InviteFriends");
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }

        public void ShowVideoRequested()
        {
            Debug.Log("Send DaltavikAnalytics: ShowVideoRequested");
            try
            {
                Daltavik.Instance.SendCustomEvent("ShowVideoRequested");
            }
            catch (Exception e)
            {
                Debug.Log("Internal daltavik error");
            }
        }
    }
}
