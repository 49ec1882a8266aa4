using System;
using System.Collections.Generic;
using System.Linq;
using Assets.DralaLor.Plugins;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

namespace Assets.Game.Scripts.Services.Social
{
    public sealed class SocialLoader
    {
        private readonly List<Action> _actionQueue = new List<Action>();

        private readonly SocialPlatformBase _currentSocialPlatfrom;

        private readonly List<IAchievement> _achievementList;

        private readonly List<ILeaderboard> _leaderboardsList;

        public static SocialLoader LoadingInProgress;

        public SocialLoader(SocialPlatformBase currentSocialPlatform, List<ILeaderboard> leaderboards, List<IAchievement> achievements)
        {
            _currentSocialPlatfrom = currentSocialPlatform;
            _leaderboardsList = leaderboards;
            _achievementList = achievements;
        }

        public static readonly List<Action> Callbacks = new List<Action>();

        public bool AuthenticationDeclined
        {
            get { return PlayerPrefs.GetInt("AuthenticationDeclined", 0) == 1; }
            set { PlayerPrefs.SetInt("AuthenticationDeclined", value ? 1 : 0); }
        }

        public void StartLoading(Action callback, bool force)
        {
            Debug.Log("SocialLoader: Load");
            if (!ServicesLocator.SocialService.IsAuthenticated && !force && AuthenticationDeclined)
            {
                callback.SafeInvoke();
                return;
            }
            LoadingInProgress = this;
            Callbacks.Add(callback);
            _actionQueue.Add(Authenticate);
            _actionQueue.Add(LoadLeaderboards);
            _actionQueue.Add(LoadAchievements);
            _actionQueue.Add(EndLoading);
            RunNextAction();
        }

        private void RunNextAction()
        {
            if (_actionQueue.Count <= 0)
                return;
            var nextAction = _actionQueue[0];
            _actionQueue.RemoveAt(0);
            nextAction();
        }

        private void Authenticate()
        {
            Debug.Log("SocialLoader: Authenticate");
#if UNITY_WP && !UNITY_EDITOR
            RunNextAction();
            return;
#endif
            if (ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsCheater)
            {
                RunNextAction();
                return;
            }

            if (ServicesLocator.SocialService.IsAuthenticated)
            {
                Debug.Log("SocialLoader: Already authenticated");
                RunNextAction();
                return;
            }

            if (Config.BuildTarget == Config.BuildTargetType.Ios)
            {
                GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
            }

            Debug.Log("SocialLoader: Authenticate in social");
            _currentSocialPlatfrom.Authenticate(_currentSocialPlatfrom.localUser, b =>
            {
                AuthenticationDeclined = !b;
                RunNextAction();
            });
        }

        private void LoadLeaderboards()
        {
            Debug.Log("SocialLoader: LoadLeaderboards");
#if UNITY_WP && !UNITY_EDITOR
            RunNextAction();
            return;
#endif
            if (ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsCheater)
            {
                RunNextAction();
                return;
            }


            if (!ServicesLocator.SocialService.IsAuthenticated)
            {
                RunNextAction();
                return;
            }
            RegisterLeaderboard("YOUR_LEADERBOARD_ID");
            ServicesLocator.SocialService.RestoreScore();
            RunNextAction();
        }

        private void RegisterLeaderboard(string leaderboardId)
        {
            var registredLeaderboard = _leaderboardsList.Find(_ => _.id == leaderboardId);

            if (registredLeaderboard != null)
                return;

            var leaderboard = _currentSocialPlatfrom.CreateLeaderboard();
            leaderboard.id = leaderboardId;

            Debug.Log("SocialLoader: RegisterLeaderboard " + leaderboardId);
            _leaderboardsList.Add(leaderboard);
        }

        private void LoadAchievements()
        {
            Debug.Log("SocialLoader: LoadAchievements");
#if UNITY_WP && !UNITY_EDITOR
            RunNextAction();
            return;
#endif
            if (ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().IsCheater)
            {
                RunNextAction();
                return;
            }

            if (!ServicesLocator.SocialService.IsAuthenticated)
            {
                RunNextAction();
                return;
            }

            _currentSocialPlatfrom.LoadAchievementDescriptions(achievements =>
            {
                if (achievements != null)
                {
                    Debug.Log("SocialLoader: Loaded achivements descriptions from social: " + string.Join(", ", achievements.Select(_ => _.id).ToArray()));
                }
            });

            var achievementsSettings = ServicesLocator.GameStorageService.GameSettings.GetContainer<AchievementsSettingsContainer>().AchievementsConfigs;

            foreach (var achievementsSetting in achievementsSettings)
            {
                RegisterAchievement(achievementsSetting.SocialId);
            }

            _currentSocialPlatfrom.LoadAchievements(achievements =>
            {
                if (achievements != null)
                {
                    Debug.Log("SocialLoader: Loaded achivements from social: " + string.Join(", ", achievements.Select(_ => _.id).ToArray()));
                    foreach (var achievement in achievements)
                    {
                        double progressValue = achievement.percentCompleted;
                        if (achievement.completed)
                            progressValue = 100;

                        ServicesLocator.AchivementService.RestoreProgress(achievement.id, progressValue);
                    }
                }
                RunNextAction();
            });
        }

        private void RegisterAchievement(string achievementId)
        {
            var registredAchievement = _achievementList.Find(_ => _.id == achievementId);

            if (registredAchievement != null)
                return;

            var achievement = _currentSocialPlatfrom.CreateAchievement();
            achievement.id = achievementId;
            Debug.Log("RegisterAchievement: CreateAchievement=" + achievementId);
            _achievementList.Add(achievement);
        }

        private void EndLoading()
        {
            if (_actionQueue.Count > 0)
            {
                Debug.LogError("SocialLoader: _actionQueue.Count > 0");
                _actionQueue.Clear();
            }
            LoadingInProgress = null;
            foreach (var action in Callbacks)
            {
                action.SafeInvoke();
            }
            Callbacks.Clear();

            Debug.Log("SocialLoader: Loaded");
        }
    }
}
