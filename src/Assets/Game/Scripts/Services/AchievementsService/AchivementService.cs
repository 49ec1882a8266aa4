/*
 * Tracks configured achievements against the player's progress, marks finished ones as opened in
 * the player's session data, and mirrors them to an external achievement service. Init must run
 * first: it builds one Achivement per config and caches the session container that the progress
 * methods read and write. A progress report, by trackable value or by restored percentage, opens
 * an achievement once its percent reaches 100. Opening records the game id, notifies analytics
 * unless restoring, reports 100 to the service if the service lists the social id, and unlocks a
 * character whose AchievementId equals the reward id. Assigning Service, or the service raising
 * Loaded, resends the opened or complete achievements.
 */
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Assets.Game.Scripts.Services.AchievementsService
{
    public class AchivementService
    {
        /// <summary>
        /// Filled only by Init; until then every lookup below finds nothing and reports do nothing.
        /// </summary>
        private readonly List<Achivement> _achivements = new List<Achivement>();
        private IAchivementService _service;
        private GameSessionDataContainer _gameSessionDataContainer;
        /// <summary>
        /// Set only for the duration of the two restore methods, so openings made while restoring
        /// skip the analytics milestone.
        /// </summary>
        private bool _restoring;

        public IAchivementService Service
        {
            get
            {
                return _service;
            }
            set
            {
                UnityEngine.Debug.Log($"Set Service in AchivementService");
                // The old service is unsubscribed before the swap so a replaced service's Loaded
                // no longer triggers reports here.
                if (this._service != null)
                {
                    this._service.Loaded -= ServiceOnLoaded;
                }
                this._service = value;
                if (this._service != null)
                {
                    this._service.Loaded += ServiceOnLoaded;
                }
                // Also runs when value is null, in which case it returns at once.
                ReportAllAchievementsToService();
            }
        }

        private void ServiceOnLoaded()
        {
            ReportAllAchievementsToService();
        }

        public void ReportAllAchievementsToService()
        {
            if (_service == null)
                return;

            var openedAchievements = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().OpenedAchievements;
            UnityEngine.Debug.Log($"ReportAllAchievementsToService: Opened achivements: {string.Join(", ", openedAchievements.Select(x => x.ToString()).ToArray())}");
            UnityEngine.Debug.Log($"ReportAllAchievementsToService: Registered achivements: {string.Join(", ", ServicesLocator.AchivementService.Service.Achievements.ToArray())}");

            // An achievement is resent if its game id is already opened or its percent is at least
            // 100, and only if the service lists its social id; for example, 100 percent with an
            // unlisted social id is skipped. Nothing is added to OpenedAchievements here.
            foreach (var achievement in _achivements.Where(achievement => (openedAchievements.Any(x => x == achievement.Info.GameId) || achievement.GetPercentDone() >= 100d) && Service.Achievements.Any(x => x == achievement.Info.SocialId)))
            {
                Service.ReportProgress(achievement.Info.SocialId, 100d);
            }
        }

        public void Init()
        {
            _gameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();
            var achievementsSettingsContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<AchievementsSettingsContainer>();
            var achievementsConfigs = achievementsSettingsContainer.AchievementsConfigs;
            // Config order is kept, so the Find and FirstOrDefault lookups below return the first
            // matching config.
            _achivements.AddRange(achievementsConfigs.Select(x => new Achivement { Info = x }));
            UnityEngine.Debug.Log($"Init AchivementService with achievements: {string.Join(", ", _achivements.Select(x => $"Social:{x.Info.SocialId};Game:{x.Info.GameId}").ToArray())}");
        }

        public void RestoreProgress(string socialId, double percent)
        {
            _restoring = true;
            foreach (var achievement in _achivements.Where(x => x.Info.SocialId == socialId))
            {
                // Several achievements may share one social id; each one is restored and then
                // checked for opening.
                achievement.RestoreDataFromProgress(percent);
                ReportProgress(achievement);
            }
            _restoring = false;
        }

        public void ReportProgress(TrackableValue trackableValue)
        {
            foreach (var achievement in _achivements.Where(x => x.Info.TrackableValue == trackableValue))
            {
                ReportProgress(achievement);
            }
        }

        private void ReportProgress(Achivement achivement)
        {
            // Skipping already-opened or unfinished achievements keeps analytics and rewards from
            // firing twice through this path.
            if (_gameSessionDataContainer.OpenedAchievements.Any(x => x == achivement.Info.GameId) || achivement.GetPercentDone() < 100d)
                return;

            OpenAchievement(achivement);
        }

        private void OpenAchievement(Achivement achievement)
        {
            UnityEngine.Debug.Log($"AchivementService: OpenAchievement GameId={achievement.Info.GameId} SocialId={achievement.Info.SocialId} restoring={_restoring}");

            // OpenAchievementByCharacterId reaches here without the opened check, so this guard
            // keeps game ids unique.
            if (_gameSessionDataContainer.OpenedAchievements.All(x => x.ToString() != achievement.Info.GameId))
            {
                _gameSessionDataContainer.OpenedAchievements.Add(achievement.Info.GameId);
            }

            if (!_restoring)
            {
                ServicesLocator.AnalyticService.MilestoneAchieved(achievement.Info.AnalyticsId);
            }

            if (Service != null && Service.Achievements.Any(x => x == achievement.Info.SocialId))
            {
                UnityEngine.Debug.Log($"AchivementService: Service.ReportProgress {achievement.Info.SocialId}");
                Service.ReportProgress(achievement.Info.SocialId, 100d);
            }

            var rewardId = achievement.Info.RewardId;
            var charactersSettingsContainer = ServicesLocator.GameStorageService.GameSettings.GetContainer<PlayerCharactersSettingsContainer>();
            var charsInfo = charactersSettingsContainer.CharatersConfigs;

            var gameSessionDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>();

            // The reward id is matched against the character's AchievementId; only the first match
            // is unlocked.
            var characterInfo = charsInfo.Find(x => x.AchievementId == rewardId);
            if (characterInfo != null)
            {
                // Keeps character ids unique in the opened list.
                if (gameSessionDataContainer.OpenedCharactersIDsList.All(id => id.ToString() != characterInfo.Id))
                {
                    UnityEngine.Debug.Log($"OpenAchievement: open character: {characterInfo.Id}");
                    gameSessionDataContainer.OpenedCharactersIDsList.Add(characterInfo.Id);
                }
            }  
        }

        public void OpenAchievementByCharacterId(string characterId)
        {
            // Matched by RewardId; unknown character ids are ignored.
            var achievement = _achivements.Find(x => x.Info.RewardId == characterId);
            if (achievement == null)
                return;

            OpenAchievement(achievement);
        }

        public void RestoreAchievementByCharacterId(string characterId)
        {
            _restoring = true;
            OpenAchievementByCharacterId(characterId);
            _restoring = false;
        }

        public string GetDescription(string rewardId)
        {
            // The argument is compared with GameId, not RewardId; an unknown id returns an empty
            // string.
            var achievement = _achivements.FirstOrDefault(x => x.Info.GameId == rewardId);
            return achievement != null ? achievement.Description : string.Empty;
        }

        public double GetPercent(string rewardId)
        {
            var achievement = _achivements.FirstOrDefault(x => x.Info.GameId == rewardId);
            // An unknown id returns 0.
            return achievement != null ? achievement.GetPercentDone() : 0d;
        }
    }
}
