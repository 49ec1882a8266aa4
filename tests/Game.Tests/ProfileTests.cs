/*
 * Checks that the player profile survives a restart, is written out when the app pauses, and reads
 * its share date back under another culture, and that the debug menu can start a timed game and
 * clear the profile. The restart test sets Play.SharedDataFolder first and then enters FirstRun
 * and NextRun by name, so both boots use one data folder. The first run sets every saved field and
 * shuts the engine down, and the second boots again and compares. Most other tests return at once
 * when Isolated.Enter() answers true, so their body runs only on the other branch.
 */
using System;
using System.Globalization;
using System.IO;
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class ProfileTests
    {
        /// <summary>
        /// The tests read this ObscuredPrefs key directly to see what reached storage, not what the
        /// session holds in memory.
        /// </summary>
        private const string LivesKey = "PlayerProfile_GameSessionDataContainer__livesNumber_key";
        private static readonly DateTime ShareDate = new DateTime(2020, 5, 6, 7, 8, 9);

        [Fact]
        public void ProfileIsKeptBetweenRuns()
        {
            // This is set before either run is entered because both runs boot from this folder; a
            // new folder keeps saved data from earlier tests out.
            Play.SharedDataFolder = Play.NewDataFolder();
            Isolated.Enter(nameof(FirstRun));
            Isolated.Enter(nameof(NextRun));
        }

        private static void FirstRun()
        {
            // Booting writes firstLogin as 0, so NextRun only misses this message if the saved
            // prefs were read back.
            Assert.Contains("It's first login", Play.Output(() => Play.Boot(Play.SharedDataFolder)));
            Assert.Equal(0, PlayerPrefs.GetInt("firstLogin", 1));

            Play.Session.LivesNumber = 17;
            Play.Session.InfiniteLevelBestScore = 42;
            // Opening this achievement also unlocks the character, which NextRun expects after the
            // default one in the opened-characters list.
            ServicesLocator.AchivementService.OpenAchievementByCharacterId("shaman_character");
            Play.Session.CurrentCharacterId = "shaman_character";
            Play.Data.IsSoundMuted = true;
            Play.Data.IsMusicMuted = true;
            Play.Data.ControlType = PlayerCharacterStepController.StepVariation.TapOrTwoByButtons;
            Play.Data.IsButtonsTutorialComplited = true;
            Play.Data.IsTapOrTwoTutorialComplited = true;
            Play.Data.LastRewardShareDate = ShareDate;
            Play.Data.MadedStepsCount = 11;
            Play.Data.MadedReverceCount = 12;
            Play.Data.MadedRotateCount = 13;
            Play.Data.MadedReviveCount = 4;
            Play.Data.MadedDailyCount = 5;
            // Shutting down ends the run, so NextRun has to find every value above in the folder
            // rather than in memory.
            Engine.Shutdown();
        }

        private static void NextRun()
        {
            var output = Play.Output(() => Play.Boot(Play.SharedDataFolder));
            Assert.DoesNotContain("It's first login", output);
            // This message would mean the saved profile failed to load, which would leave the
            // defaults in place.
            Assert.DoesNotContain("Haven't been loaded player profile", output);

            Assert.Equal(17, (int)Play.Session.LivesNumber);
            Assert.Equal(42, (int)Play.Session.InfiniteLevelBestScore);
            Assert.Equal("shaman_character", (string)Play.Session.CurrentCharacterId);
            Assert.Equal(new[] { "default_boys_character", "shaman_character" }, Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            Assert.Equal(new[] { "shaman_character" }, Play.Session.OpenedAchievements.ConvertAll(id => (string)id));
            Assert.True(Play.Data.IsSoundMuted);
            Assert.True(Play.Data.IsMusicMuted);
            Assert.Equal(PlayerCharacterStepController.StepVariation.TapOrTwoByButtons, Play.Data.ControlType);
            Assert.True(Play.Data.IsButtonsTutorialComplited && Play.Data.IsTapOrTwoTutorialComplited);
            Assert.Equal(ShareDate, Play.Data.LastRewardShareDate);
            Assert.Equal(new[] { 11, 12, 13, 4, 5 }, new[] { (int)Play.Data.MadedStepsCount, (int)Play.Data.MadedReverceCount,
                (int)Play.Data.MadedRotateCount, (int)Play.Data.MadedReviveCount, (int)Play.Data.MadedDailyCount });
        }

        [Fact]
        public void TheShareDateReadsBackAfterTheDeviceCultureChanges()
        {
            // The culture is global, so it is saved here and restored in finally even when an
            // assertion throws.
            var culture = CultureInfo.CurrentCulture;
            var data = new GameDataContainer();
            data.Init("PlayerProfile");
            try
            {
                // The value is written under en-US and read under de-DE, which order day and month
                // differently. Day 16 cannot be read as a month, so a date kept as
                // culture-formatted text would fail to come back equal.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                data.LastRewardShareDate = new DateTime(2020, 5, 16, 17, 8, 9);
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal(new DateTime(2020, 5, 16, 17, 8, 9), data.LastRewardShareDate);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void PauseSavesTheProfile()
        {
            if (Isolated.Enter()) return;
            Play.Boot();

            Play.Session.LivesNumber = 9;
            // Setting the session value alone stores nothing; the key only holds 9 after the pause
            // message.
            Assert.NotEqual(9, ObscuredPrefs.GetInt(LivesKey));
            // Broadcasts OnApplicationPause(true), the message Unity sends when the app goes to
            // the background; this is what saves the profile.
            Engine.Broadcast("OnApplicationPause", true);

            Assert.Equal(9, ObscuredPrefs.GetInt(LivesKey));
        }

        [Fact]
        public void DebugMenuStartsTheTimedGame()
        {
            if (Isolated.Enter()) return;
            BootWithDebugMenu();

            Assert.True(SingletonGameObject<GameDebugMenu>.Instance.Invoke("Start time game"));
            Play.Until(() => UnityEngine.Object.FindObjectOfType<TimeGameSceneHandler>() != null, "the timed game");

            var scene = UnityEngine.Object.FindObjectOfType<TimeGameSceneHandler>();
            // The HUD comes up after the scene object exists, so a second wait is needed, and no
            // popup may be left open over the game.
            Play.Until(() => scene.HudCanvas.gameObject.activeInHierarchy, "the timed game's HUD");
            Assert.Null(NavigationController.CurrentPopup);
        }

        // Also a regression: a list default handed out as the list itself took the unlocked character in.
        [Fact]
        public void DebugMenuClearsTheSavedProfileToItsDefaults()
        {
            if (Isolated.Enter()) return;
            BootWithDebugMenu();
            Play.Session.LivesNumber = 9;
            ServicesLocator.AchivementService.OpenAchievementByCharacterId("shaman_character");
            Assert.Contains("shaman_character", Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            // Lives and the unlocked character are saved here, so the clear has both stored and
            // in-memory state to undo.
            Engine.Broadcast("OnApplicationPause", true);
            Assert.True(ObscuredPrefs.HasKey(LivesKey));

            Assert.True(SingletonGameObject<GameDebugMenu>.Instance.Invoke("Clear user profile"));

            Assert.False(ObscuredPrefs.HasKey(LivesKey));
            // After the clear, the session is back at its defaults: 3 lives, only the default
            // character, and no achievements.
            Assert.Equal(3, (int)Play.Session.LivesNumber);
            Assert.Equal(new[] { "default_boys_character" }, Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            Assert.Empty(Play.Session.OpenedAchievements);

            // Unlocking and clearing a second time must again leave only the default character.
            ServicesLocator.AchivementService.OpenAchievementByCharacterId("shaman_character");
            SingletonGameObject<GameDebugMenu>.Instance.Invoke("Clear user profile");
            Assert.Equal(new[] { "default_boys_character" }, Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
        }

        #region Helpers

        // The Launcher scene with its debug-menu switch on, from a copy of the scene descriptions.
        private static void BootWithDebugMenu()
        {
            // Each call gets a new data folder holding edited copies of the scenes, and the
            // originals under Play.Root stay unchanged.
            var folder = Play.NewDataFolder();
            var scenes = Directory.CreateDirectory(Path.Combine(folder, "Scenes")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(Play.Root, "stubs", "Scenes")))
            {
                // A plain text replace switches the debug menu on, so it depends on the exact
                // spelling with one space; files without that text are copied unchanged.
                File.WriteAllText(Path.Combine(scenes, Path.GetFileName(file)),
                    File.ReadAllText(file).Replace("\"_debugMenu\": false", "\"_debugMenu\": true"));
            }
            Play.Boot(folder, scenes);
            // This fails at once if the copied scenes did not turn the menu on, instead of later
            // at Invoke.
            Assert.True(SingletonGameObject<GameDebugMenu>.IsInitialized);
        }

        #endregion
    }
}
