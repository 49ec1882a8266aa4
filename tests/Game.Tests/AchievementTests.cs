/*
 * Drives the game through its achievements and checks the results. A saved or platform-held count
 * is either pushed to its threshold or restored at sign-in. The tests then check the opened
 * achievement list, the milestone lines written to output, the progress held by the Social
 * platform and the characters unlocked. Each test writes prefs or platform progress before
 * booting, then plays a round or opens character selection. PlatformProgress reads back what the
 * platform holds after play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class AchievementTests
    {
        /// <summary>
        /// Achievement ids as the Social platform knows them; the tests seed and read progress
        /// under these ids, while the game lists opened achievements by the character they unlock.
        /// </summary>
        private const string StepsId = "YOUR_ACHIEVEMENT_ID_1";
        private const string RevivesId = "YOUR_ACHIEVEMENT_ID_3";
        private const string ReversesId = "YOUR_ACHIEVEMENT_ID_4";

        [Fact]
        public void StepsAndReversesAt100PercentOpenTheirAchievementsTellThePlatformAndUnlockTheCharacters()
        {
            // When Isolated.Enter returns true the body is skipped; every test in the file begins
            // this way.
            if (Isolated.Enter()) return;
            Local.SignIn("player", "Player");
            var folder = Play.Saved(() =>
            {
                ObscuredPrefs.SetBool("PlayerProfile_GameDataContainer__isTapOrTwoTutorialComplited_key", true);
                // Both counts are one short of their achievements, so a single step and a single
                // Revert panel each reach 100%.
                ObscuredPrefs.SetInt("PlayerProfile_GameDataContainer__madedStepsCount_key", 499);
                ObscuredPrefs.SetInt("PlayerProfile_GameDataContainer__madedReverceCount_key", 49);
            });
            UnityEngine.Random.InitState(2); // a Revert panel near the start: a short walk
            Play.Boot(folder);
            Round.Start();

            var output = Play.Output(() =>
            {
                // The first step raises the count from 499 to 500, which opens the steps
                // achievement at once, before any Revert panel is reached.
                Round.Step(0);
                Assert.Equal(new[] { "armor_brothers_character" }, Play.Session.OpenedAchievements.ConvertAll(id => (string)id));
                Round.StepOnto(PanelType.Revert);
                // The reverses achievement may open some frames after the landing, so the test
                // waits on the count of opened achievements instead of asserting at once.
                Play.Until(() => Play.Session.OpenedAchievements.Count == 2, "the reverses achievement");
            });

            Assert.Equal(new[] { "armor_brothers_character", "heart_grower_character" }, Play.Session.OpenedAchievements.ConvertAll(id => (string)id));
            Assert.Contains("milestoneAchieved achievement_steps", output);
            Assert.Contains("milestoneAchieved achievement_reverses", output);
            // Only these two ids hold progress, since this test seeded nothing on the platform
            // before playing.
            Assert.Equal(new Dictionary<string, double> { { StepsId, 100 }, { ReversesId, 100 } }, PlatformProgress());
            // The default character stays first, and the two unlocked characters follow in the
            // order their achievements opened.
            Assert.Equal(new[] { "default_boys_character", "armor_brothers_character", "heart_grower_character" },
                Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
        }

        // The progress another device reported is restored silently (no milestone), and character selection
        // shows each locked character's achievement text with the percent done.
        [Fact]
        public void ProgressHeldByThePlatformIsRestoredAtSignInAndShownInCharacterSelection()
        {
            if (Isolated.Enter()) return;
            Local.SignIn("player", "Player");
            // A second Local instance reports progress before the game boots: 50% of the steps
            // achievement and 100% of the revives one.
            var account = new Local();
            account.Authenticate(account.localUser, null);
            account.ReportProgress(StepsId, 50, null);
            account.ReportProgress(RevivesId, 100, null);

            var output = Play.Output(() => Play.Boot());

            // 50% of the 500 steps named in the selection text gives 250; 100% of revives gives
            // 10, the count the tenth revive in GameOverTests reaches.
            Assert.Equal(250, (int)Play.Data.MadedStepsCount);
            Assert.Equal(10, (int)Play.Data.MadedReviveCount);
            Assert.Equal(new[] { "heart_eater_character" }, Play.Session.OpenedAchievements.ConvertAll(id => (string)id));
            Assert.Contains("heart_eater_character", Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            Assert.DoesNotContain("milestoneAchieved", output);

            Play.Frame();
            Click(NavigationController.CurrentPopup, "CharacterSelectionButton");
            Play.Until(() => Play.IsOpen(PopupType.CharacterSelection), "the character selection");
            var popup = NavigationController.CurrentPopup;
            Play.Browse(popup, 1);
            Assert.Equal("Make 500 steps to unlock\n50% done", Label(popup, "DescriptionLabel").Text);
            Play.Browse(popup, 3);
            Assert.False(Label(popup, "DescriptionLabel").gameObject.activeSelf);
            // The daily-task achievement got no platform progress, so its text shows 0% done.
            Play.Browse(popup, 5);
            Assert.Equal("Complete 10 daily tasks to unlock\n0% done", Label(popup, "DescriptionLabel").Text);
        }

        #region Helpers

        /// <summary>
        /// Collects the percent held for each achievement id. Only entries the LoadAchievements
        /// callback has added before the return appear, so the result relies on that callback
        /// running before the method returns.
        /// </summary>
        private static Dictionary<string, double> PlatformProgress()
        {
            var progress = new Dictionary<string, double>();
            Social.LoadAchievements(achievements =>
            {
                foreach (var achievement in achievements)
                {
                    progress[achievement.id] = achievement.percentCompleted;
                }
            });
            return progress;
        }

        private static void Click(Component root, string name)
        {
            // Searches inactive children too and invokes the first Button whose object has the
            // name; First throws when none matches.
            root.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == name).onClick.Invoke();
        }

        private static CLabel Label(Component root, string name)
        {
            return root.GetComponentsInChildren<CLabel>(true).First(l => l.gameObject.name == name);
        }



        #endregion
    }
}
