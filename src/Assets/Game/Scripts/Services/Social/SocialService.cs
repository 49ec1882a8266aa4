using System;
using System.Collections.Generic;
using System.Linq;
using Assets.DralaLor.Plugins;
using Assets.Game.Scripts.Services.AchievementsService;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using IAchievement = UnityEngine.SocialPlatforms.IAchievement;

namespace Assets.Game.Scripts.Services.Social
{
    public sealed class SocialService : IAchivementService
    {
        private readonly List<ILeaderboard> _leaderboardsList = new List<ILeaderboard>();

        private readonly List<IAchievement> _achievementList = new List<IAchievement>();

        private readonly SocialPlatformBase _currentSocialPlatfrom;

        public IEnumerable<string> Achievements => _achievementList.Select(_ => _.id);

        private Action _callback;

        public event Action Loaded;

        public SocialService()
        {
            _currentSocialPlatfrom = CreateCurrentSocialPlatform();
        }

        public bool IsAuthenticated
        {
            get { return _currentSocialPlatfrom.localUser.authenticated; }
        }

        public void Authenticate(bool force = true, Action callback = null)
        {
            if (IsAuthenticated)
            {
                callback.SafeInvoke();
                return;
            }
            _callback = callback;

            if (SocialLoader.LoadingInProgress != null)
            {
                Debug.Log("SocialSevice.Authenticate LoadingInProgress");
                SocialLoader.Callbacks.Add(OnLoaded);
            }
            else
            {
                var loader = new SocialLoader(_currentSocialPlatfrom, _leaderboardsList, _achievementList);
                loader.StartLoading(OnLoaded, force);
            }
        }

        private void OnLoaded()
        {
            var callback = _callback;
            _callback = null;
            callback.SafeInvoke();
            Loaded.SafeInvoke();
        }

        public void ReportProgress(string achievementId, double precentProgress)
        {
            var registredAchievement = _achievementList.Find(_ => _.id == achievementId);

            if (registredAchievement == null)
            {
                Debug.Log("Can't find registred achievement with id: " + achievementId);
                return;
            }
            if (Config.BuildTarget == Config.BuildTargetType.Ios)
            {
                GkAchievementReporter.ReportAchievement(achievementId, (float)precentProgress, true);
            }
            _currentSocialPlatfrom.ReportProgress(achievementId, precentProgress, isSuccess => Debug.Log("SocialService: FirstReportProgress " + isSuccess));
            registredAchievement.percentCompleted = precentProgress;
            registredAchievement.ReportProgress(isSuccess => Debug.Log("SocialService: SecondReportProgress " + isSuccess));
        }

        public void RestoreScore()
        {
            Debug.Log("SocialService: RestoreScore");
#if UNITY_WP && !UNITY_EDITOR
            return;
#endif
            foreach (var leaderboard in _leaderboardsList)
            {
                var tempLeaderboard = leaderboard;
                tempLeaderboard.LoadScores(isSuccess =>
                {
                    if (!isSuccess)
                        return;
                    var gameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
                    var userScore = tempLeaderboard.scores.ToList().Find(score => score.userID == _currentSocialPlatfrom.localUser.id);
                    if (userScore == null)
                    {
                        Debug.Log("SocialService: RestoreScore: UserScore=null");
                        _currentSocialPlatfrom.ReportScore(gameSessionDataContainer.InfiniteLevelBestScore, tempLeaderboard.id, b => Debug.Log("SocialService: RestoreScore success=" + b));

                        return;
                    }
                    Debug.Log("SocialService: RestoreScore: UserScore=" + userScore.value);

                    if (gameSessionDataContainer.InfiniteLevelBestScore <= userScore.value)
                    {
                        gameSessionDataContainer.InfiniteLevelBestScore = (int)userScore.value;
                    }
                    else
                    {
                        _currentSocialPlatfrom.ReportScore(gameSessionDataContainer.InfiniteLevelBestScore, tempLeaderboard.id, b => Debug.Log("SocialService: RestoreScore success=" + b));
                    }
                });
            }
        }

        public void ReportScore(long score)
        {
            Debug.Log("SocialService: ReportScore: " + score);

            foreach (var leaderboard in _leaderboardsList)
            {
                var tempLeaderboard = leaderboard;
                tempLeaderboard.LoadScores(isSuccess =>
                {
                    if (!isSuccess)
                        return;
                    var userScore = tempLeaderboard.scores.ToList().Find(_ => _.userID == _currentSocialPlatfrom.localUser.id);
                    if (userScore == null)
                    {
                        Debug.LogError("SocialService: ReportScore: UserScore=null");
                        _currentSocialPlatfrom.ReportScore(score, tempLeaderboard.id, b => Debug.Log("SocialService: ReportScore: success=" + b));
                        return;
                    }

                    Debug.Log("SocialService: ReportScore: UserScore=" + userScore.value);

                    if (score > userScore.value)
                        _currentSocialPlatfrom.ReportScore(score, tempLeaderboard.id, b => Debug.Log("SocialService: ReportScore: success=" + b));
                });
            }
        }

        public void ShowAchievementsUi()
        {
            _currentSocialPlatfrom.ShowAchievementsUI();
        }

        public void ShowLeaderboardUi()
        {
            _currentSocialPlatfrom.ShowLeaderboardUI();
        }

        private static SocialPlatformBase CreateCurrentSocialPlatform()
        {
#if UNITY_ANDROID
            return new SocialPlatformAndroid();

#elif UNITY_IOS
            return new SocialPlatformIos();

#elif UNITY_WP
           return new SocialPlatformWp();
#else
            return new SocialPlatformIos();
#endif

        }
    }
}
