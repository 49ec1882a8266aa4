/*
 * Describes one achievement and stores it as flat key-value entries. SaveToStorage writes each
 * field under Key plus a fixed suffix, and LoadFromStorage reads the same keys back, returning
 * false instead of throwing when any entry is missing or malformed. SocialId and RewardId are
 * aliases for GoogleGameId and GameId, and RewardId is read-only.
 */
using System;
using System.Collections.Generic;
using Assets.Game.Scripts.Services.AchievementsService;

namespace Assets.Game.Scripts.Services.Social
{
    public class AchievementSettingInfo : StorageDataVariableBase
    {
        public AchievementSettingInfo()
            : this("AchievementInfo")
        {
            
        }

        public String GameId;

        public string SocialId
        {
            get { return GoogleGameId; }
            set { GoogleGameId = value; }
        }

        public string RewardId
        {
            get { return GameId; }
        }

        public String GoogleGameId;
        public String GameCenterId;
        public string DescriptionId;
        public double ValueMultiplier = 1;
        public double ValueDeleter = 1;

        public TrackableValue TrackableValue;

        public string AnalyticsId;

        public AchievementSettingInfo(string name)
            : base(name)
        {
        }

        public override void SaveToStorage(StorageBase storage)
        {
            storage.SetSimpleValue(Key + "game_id", GameId);
            storage.SetSimpleValue(Key + "game_center_id", GameCenterId);
            storage.SetSimpleValue(Key + "google_game_id", GoogleGameId);
            storage.SetSimpleValue(Key + "descriptionId", DescriptionId);
            // The two double values are narrowed to float when saved, so a reloaded value can
            // differ slightly from the one written; for example, 0.1 comes back as about
            // 0.100000001490116.
            storage.SetSimpleValue(Key + "ValueMultiplier", (float)ValueMultiplier);
            storage.SetSimpleValue(Key + "ValueDeleter", (float)ValueDeleter);
            // The enum is stored as its int value and rebuilt through Enum.Parse on load, which
            // accepts any numeric string, even one that names no member.
            storage.SetSimpleValue(Key + "TrackableValue", (int)TrackableValue);
            storage.SetSimpleValue(Key + "AnalyticsId", AnalyticsId); 
        }

        public override bool LoadFromStorage(StorageBase storage)
        {
            // Fields are assigned one at a time, so a failure part-way through leaves the earlier
            // fields loaded and the later ones unchanged.
            try
            {
                GameId = storage.GetSimpleValueException<string>(Key + "game_id");
                GameCenterId = storage.GetSimpleValueException<string>(Key + "game_center_id");
                GoogleGameId = storage.GetSimpleValueException<string>(Key + "google_game_id");
                DescriptionId = storage.GetSimpleValueException<string>(Key + "descriptionId");
                ValueMultiplier = storage.GetSimpleValueException<float>(Key + "ValueMultiplier");
                ValueDeleter = storage.GetSimpleValueException<float>(Key + "ValueDeleter");
                TrackableValue = (TrackableValue)Enum.Parse(typeof (TrackableValue), storage.GetSimpleValueException<int>(Key + "TrackableValue").ToString());
                AnalyticsId = storage.GetSimpleValueException<string>(Key + "AnalyticsId");
            }
            catch (KeyNotFoundException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resetting leaves every field as it is.
        /// </summary>
        public override void ResetToDefault()
        {
        }
    }
}
