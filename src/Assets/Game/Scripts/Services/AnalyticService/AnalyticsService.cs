/*
 * Fans analytics events out to every service in AnalyticsServices. Each public method logs one
 * line to the Unity console and then calls the same-named method on each registered service in
 * list order. With an empty list, only the log line happens. Callers register services by adding
 * them to the public list, and the class keeps no other state. IapPurchased is the only method
 * that changes an argument before forwarding it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Scripts.Services.AnalyticService
{
	public class AnalyticsService
	{
		/// <summary>
		/// Readonly fixes only the reference, so callers add and remove services on the list
		/// directly. If a service changes this list while handling an event, the running foreach
		/// makes the List enumerator throw InvalidOperationException.
		/// </summary>
		public readonly List<IAnalyticsService> AnalyticsServices = new List<IAnalyticsService>();

        public AnalyticsService()
		{
		}

        public void ApplicationStarted()
        {
            Debug.Log("AnalyticsService.ApplicationStarted");

            // An exception thrown by one service ends the loop, so services later in the list do
            // not receive that event.
            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.ApplicationStarted();
            }
        }

        public void IapPurchased(string id, string transactionId, DateTime date, double price, string currencyCode)
        {
            Debug.Log("Analytics: IapPurchased " + id);

            // A null or empty transaction id is swapped for a fixed placeholder, so services
            // always receive a non-empty value; for example, transactionId "" is forwarded as
            // "empty(sandbox?)".
            if (string.IsNullOrEmpty(transactionId))
            {
                transactionId = "empty(sandbox?)";
            }

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.IapPurchased(id, transactionId, date, price, currencyCode);
            }
        }

        public void IapRestored(string id, string originalTransactionId, DateTime originalPurchaseDate)
        {
            Debug.Log("Analytics: IapRestored " + id);

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                // Restore events forward originalTransactionId unchanged, with no placeholder even
                // when it is empty.
                analyticsService.IapRestored(id, originalTransactionId, originalPurchaseDate);
            }
        }

        public void IapFailed(string id, string error)
        {
            Debug.Log("Analytics: IapFailed " + id);

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.IapFailed(id, error);
            }
        }

        public void HeartNumberChanged(int newValue, int modifier)
        {
            // Both values are logged together; for example, newValue 5 and modifier -1 log
            // "HeartNumberChanged 5(-1)".
            Debug.Log("Analytics: HeartNumberChanged " + newValue + "(" + modifier + ")");

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.HeartNumberChanged(newValue, modifier);
            }
        }

        public void MilestoneAchieved(string achievementName)
        {
            Debug.Log("Analytics: MilestoneAchieved " + achievementName);

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.MilestoneAchieved(achievementName);
            }
        }

        public void LevelStart(string level)
        {
            Debug.Log("Analytics: LevelStart " + level);

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.LevelStart(level);
            }
        }

        public void LevelComplete(string level, int stepsMade, int tries)
        {
            // The console line labels stepsMade as score, but the services receive the raw
            // stepsMade and tries values.
            Debug.Log("Analytics: LevelComplete " + level + " with score=" + stepsMade + " and tries=" + tries);

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.LevelComplete(level, stepsMade, tries);
            }
        }

        public void PlayerDies(string level)
        {
            Debug.Log("Analytics: PlayerDies " + level);

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.PlayerDies(level);
            }
        }

        public void TutorialCompleted(string type)
        {
            Debug.Log("Analytics: TutorialCompleted " + type);

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.TutorialCompleted(type);
            }
        }

        public void SocialShare()
        {
            Debug.Log("Analytics: SocialShare");

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.SocialShare();
            }
        }

        public void InviteFriends()
        {
            Debug.Log("Analytics: InviteFriends");

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.InviteFriends();
            }
        }

        public void ShowVideoRequested()
        {
            Debug.Log("Analytics: ShowVideoRequested");

            foreach (IAnalyticsService analyticsService in AnalyticsServices)
            {
                analyticsService.ShowVideoRequested();
            }
        }
    }
}
