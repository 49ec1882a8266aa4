/*
 * Wraps Unity's Social API in an ISocialPlatform whose members each log a line and then forward to
 * either the static Social methods or the ISocialPlatform in Social.Active. Asynchronous calls
 * take an optional callback, which a completion lambda captures and passes to SafeInvoke together
 * with the service's result. Every member except the ILeaderboard overload of LoadScores is
 * virtual, so a subclass can replace one service call and keep the rest. ReportScore does more
 * than forward: it sends the same score along three separate routes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace Assets.DralaLor.Plugins
{
	public abstract class SocialPlatformBase : ISocialPlatform
	{
		protected SocialPlatformBase()
		{

		}
		private static void Log(string message)
		{
			Debug.Log("SocialPlatformBase: " + message);
		}

		#region Users and achievements

		public virtual void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback = null)
		{
			Log("LoadUsers");
			// The captured callback is cleared after its first use. If the service ran this lambda
			// a second time, SafeInvoke would get null instead of the caller's callback. Each
			// forwarding method below repeats this pattern.
			Social.LoadUsers(userIDs, profiles =>
			{
				callback.SafeInvoke(profiles);
				callback = null;
			});
		}

		public virtual void ReportProgress(string achievementId, double progress, Action<bool> callback = null)
		{
			Log("ReportProgress: achievementId: " + achievementId + " progress: " + progress);
			Social.ReportProgress(achievementId, progress, isSuccess =>
			{
				callback.SafeInvoke(isSuccess);
				callback = null;
			});
		}

		public virtual void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback = null)
		{
			Log("LoadAchievementDescriptions");
			Social.LoadAchievementDescriptions(achievements =>
			{
				callback.SafeInvoke(achievements);
				callback = null;
			});
		}

		public virtual void LoadAchievements(Action<IAchievement[]> callback = null)
		{
			Log("LoadAchievements");
			Social.LoadAchievements(achievements =>
			{
				callback.SafeInvoke(achievements);
				callback = null;
			});
		}

		public virtual IAchievement CreateAchievement()
		{
			Log("CreateAchievement");
			return Social.CreateAchievement();
		}

		#region Scores, leaderboards and UI

		/// <summary>
		/// Post a new high score to the specified leaderboard.
		/// </summary>
		/// <param name="score">Value to report.</param>
		/// <param name="board">Id of leaderboard to report to.</param>
		/// <param name="callback">The callback to be invoked when the score is reported.</param>
		public virtual void ReportScore(long score, string board, Action<bool> callback = null)
		{
			Log("ReportScore: score: " + score + " board: " + board);
			
			// The Social report goes first, but none of the later steps waits for its result. The
			// callback therefore says nothing about the fallback report or the re-report.
			Social.ReportScore(score, board, isSuccess =>
			{
				callback.SafeInvoke(isSuccess);
				callback = null;
			});

			// The fallback reporter is passed an int, so the long score is narrowed here first.
			int intScore = (int)score;
			Debug.Log("Native fallback report " + intScore);
			GkAchievementReporter.ReportScore(intScore, board);

			// Reloads the same board and looks for entries whose userID equals the local user's
			// id. Each match gets its value overwritten with the new score and is reported again
			// as an IScore. Other users' entries are left alone, and if the local user has no
			// entry, nothing is re-reported.
			LoadScores(board, scores =>
			{
				Debug.Log("Loaded scores for users: " + String.Join(", ", scores.Select(x => x.userID + "-" + x.value.ToString()).ToArray()));
				Debug.Log("Current user id = " + Social.localUser.id);
				foreach (IScore userScore in scores.Where(userScore => userScore.userID == Social.localUser.id))
				{
					userScore.value = score;
					userScore.ReportScore(null);
				}
			});

		}

		/// <summary>
		/// Asynchronously loads the scores for the specified leaderboard.
		/// </summary>
		/// <param name="leaderboardId">Leaderboard id to load scores for</param>
		/// <param name="callback">The callback to invoke when the scores are loaded</param>
		public virtual void LoadScores(string leaderboardId, Action<IScore[]> callback = null)
		{
			Log("LoadScores: leaderboardId: " + leaderboardId);
			Social.LoadScores(leaderboardId, scores =>
			{
				callback.SafeInvoke(scores);
				callback = null;
			});
		}

		public virtual ILeaderboard CreateLeaderboard()
		{
			Log("CreateLeaderboard");
			return Social.CreateLeaderboard();
		}

		public virtual void ShowAchievementsUI()
		{
			Log("ShowAchievementsUi");
			Social.ShowAchievementsUI();
		}

		/// <summary>
		/// Show leaderboards.
		/// </summary>
		public virtual void ShowLeaderboardUI()
		{
			Log("ShowLeaderboardUi");
			Social.ShowLeaderboardUI();
		}
		#endregion

		#endregion

		#region Local user stuff.

		/// <summary>
		/// Authenticate the local user with the service.
		/// </summary>
		public virtual void Authenticate(ILocalUser user, Action<bool> callback = null)
		{
			Log("Authenticate");
			// Authentication and friend loading go through the ISocialPlatform in Social.Active,
			// not through the static Social methods used above.
			Social.Active.Authenticate(user, isSuccess =>
			{
				callback.SafeInvoke(isSuccess);
				callback = null;
			});
		}

		public virtual void LoadFriends(ILocalUser user, Action<bool> callback = null)
		{
			Log("LoadFriends");
			Social.Active.LoadFriends(user, isSuccess =>
			{
				callback.SafeInvoke(isSuccess);
				callback = null;
			});
		}

		/// <summary>
		/// This overload is not virtual, so a subclass cannot replace it. It loads scores into the
		/// given ILeaderboard and reports back only whether that succeeded.
		/// </summary>
		public void LoadScores(ILeaderboard board, Action<bool> callback)
		{
			Log("LoadScores board: " + board);
			Social.Active.LoadScores(board, isSuccess =>
			{
				callback.SafeInvoke(isSuccess);
				callback = null;
			});
		}

		/// <summary>
		/// Asks if the leaderboard is currently refreshing scores.
		/// </summary>
		public virtual bool GetLoading(ILeaderboard board)
		{
			return Social.Active.GetLoading(board);
		}

		/// <summary>
		/// The local user.
		/// </summary>
		public virtual ILocalUser localUser
		{
			get { return Social.Active.localUser; }
		}

		#endregion
	}
}
