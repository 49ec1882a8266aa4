/*
 * Ties one achievement's settings to a counter stored in the player profile and converts between
 * that counter and a completion percentage. GetPercentDone scales the counter up to a percentage.
 * RestoreDataFromProgress does the reverse, so progress reported by the social backend can raise
 * the local counter. Info must be set before either method is called, and its TrackableValue
 * decides which counter is read or written.
 */
using System;
using Assets.Game.Scripts.Services.Social;
using UnityEngine.SocialPlatforms;

namespace Assets.Game.Scripts.Services.AchievementsService
{
    /// <summary>
    /// Достижение
    /// </summary>
    public class Achivement
    {
        #region Fields

        /// <summary>
        /// Fetched lazily from the profile. Each public method tries again while it is still null,
        /// so an achievement created before the profile is ready can still work later.
        /// </summary>
        private GameDataContainer _gameDataContainer;

        /// <summary>
        /// Holds the settings that pick the tracked counter and the scale factors used in both
        /// conversions.
        /// </summary>
        public AchievementSettingInfo Info;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Ctor
        /// </summary>
        public Achivement()
        {
            SetContainer();
        }

        #endregion

        #region Not Public Methods

        private void SetContainer() 
        {
            if (_gameDataContainer == null) {
                _gameDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>();
            };

        }

        #endregion

        public string Description
        {
            get
            {
                // Localised on every read, so it follows language changes.
                return Info.DescriptionId.Localize();
            }
        } 

        #region Public Methods

        /// <summary>
        /// Синхронизация показателя выполнения достижения со значениями из локального хранилища игры
        /// </summary>
        /// <param name="percent">Процент выполения из Google PG</param>
        public void RestoreDataFromProgress(double percent)
        {
            // Does nothing when no profile container is available.
            SetContainer();
            if (_gameDataContainer == null) {
                return;
            }
            switch (Info.TrackableValue)
            {
                case TrackableValue.MadedStepsCount:
                    var storedValue = _gameDataContainer.MadedStepsCount;
                    // Inverse of GetPercentDone: with ValueMultiplier 100 and ValueDeleter 50, a
                    // percent of 50 gives 50 / 100 * 50 = 25 steps. The stored counter is only
                    // ever raised, never lowered, so local progress beyond the remote value is
                    // kept.
                    var val = (int)(percent / Info.ValueMultiplier * Info.ValueDeleter);
                    if ((int)storedValue < val)
                    {
                        _gameDataContainer.MadedStepsCount = val;
                    }
                    break;

                case TrackableValue.MadedRotateCount:
                    storedValue = _gameDataContainer.MadedRotateCount;
                    val = (int)(percent / Info.ValueMultiplier * Info.ValueDeleter);
                    if ((int)storedValue < val)
                    {
                        _gameDataContainer.MadedRotateCount = val;
                    }
                    break;
                case TrackableValue.MadedReverceCount:
                    storedValue = _gameDataContainer.MadedReverceCount;
                    val = (int)(percent / Info.ValueMultiplier * Info.ValueDeleter);
                    if ((int)storedValue < val)
                    {
                        _gameDataContainer.MadedReverceCount = val;
                    }
                    break;
                case TrackableValue.MadedReviveCount:
                    storedValue = _gameDataContainer.MadedReviveCount;
                    val = (int)(percent / Info.ValueMultiplier * Info.ValueDeleter);
                    if ((int)storedValue < val)
                    {
                        _gameDataContainer.MadedReviveCount = val;
                    }
                    break;
                case TrackableValue.MadedDailyCount:
                    {
                        var currentValue = _gameDataContainer.MadedDailyCount;
                        var realValue = (int)(percent / Info.ValueMultiplier * Info.ValueDeleter);
                        if ((int)currentValue < realValue)
                        {
                            _gameDataContainer.MadedDailyCount = realValue;
                        }
                        break;
                    }
                // A TrackableValue with no case here throws, in this method and in GetPercentDone.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        public double GetPercentDone()
        {
            // Returns 0 when no profile container is available.
            SetContainer();
            if (_gameDataContainer == null) { 
                return 0.0;
            }
            switch (Info.TrackableValue)
            {
                case TrackableValue.MadedStepsCount:
                    // With a stored count of 25, ValueMultiplier 100 and ValueDeleter 50, this
                    // gives 25 * 100 / 50 = 50.
                    return (int)(_gameDataContainer.MadedStepsCount) * Info.ValueMultiplier / Info.ValueDeleter;

                case TrackableValue.MadedRotateCount:
                    return (int)(_gameDataContainer.MadedRotateCount) * Info.ValueMultiplier / Info.ValueDeleter;

                case TrackableValue.MadedReverceCount:
                    return (int)(_gameDataContainer.MadedReverceCount) * Info.ValueMultiplier / Info.ValueDeleter;
                case TrackableValue.MadedReviveCount:
                    return (int)(_gameDataContainer.MadedReviveCount) * Info.ValueMultiplier / Info.ValueDeleter;
                case TrackableValue.MadedDailyCount:
                    {
                        var currentValue = _gameDataContainer.MadedDailyCount;
                        return (int)currentValue * Info.ValueMultiplier / Info.ValueDeleter;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion
    }
}
