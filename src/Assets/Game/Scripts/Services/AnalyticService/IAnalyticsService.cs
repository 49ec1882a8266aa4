/*
 * Contract for reporting game events to an analytics backend, with one method per event kind. The
 * events cover app start, in-app purchases (completed, restored or failed), heart count changes,
 * milestones, level start, completion and death, tutorials, sharing, invites and video requests.
 * Callers only pass the data; where it is sent is left to implementations.
 */
using System;

namespace Assets.Game.Scripts.Services.AnalyticService
{
	public interface IAnalyticsService
	{
		void ApplicationStarted();

		void IapPurchased(string id, string transactionId, DateTime date, double price, string currencyCode);

		void IapRestored(string id, string originalTransactionId, DateTime originalPurchaseDate);

		void IapFailed(string id, string error);

		void HeartNumberChanged(int newValue, int modifier);

		void MilestoneAchieved(string achievementName);

		void LevelStart(string level);

		void LevelComplete(string level, int stepsMade, int tries);

		void PlayerDies(string level);

		void TutorialCompleted(string type);

		void SocialShare();

		void InviteFriends();

		void ShowVideoRequested();
	}
}
