using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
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
        private const string LivesKey = "PlayerProfile_GameSessionDataContainer__livesNumber_key";
        private static readonly DateTime ShareDate = new DateTime(2020, 5, 6, 7, 8, 9);

        private static GameSessionDataContainer Session
        {
            get { return ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>(); }
        }

        private static GameDataContainer Data
        {
            get { return ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>(); }
        }

        [Fact]
        public void ProfileIsKeptBetweenRuns()
        {
            var folder = Play.NewDataFolder();
            RunFresh(nameof(FirstRun), folder);
            RunFresh(nameof(NextRun), folder);
        }

        public static void FirstRun(string folder)
        {
            Assert.Contains("It's first login", Output(() => Play.Boot(folder)));
            Assert.Equal(0, PlayerPrefs.GetInt("firstLogin", 1));

            Session.LivesNumber = 17;
            Session.InfiniteLevelBestScore = 42;
            ServicesLocator.AchivementService.OpenAchievementByCharacterId("shaman_character");
            Session.CurrentCharacterId = "shaman_character";
            Data.IsSoundMuted = true;
            Data.IsMusicMuted = true;
            Data.ControlType = PlayerCharacterStepController.StepVariation.TapOrTwoByButtons;
            Data.IsButtonsTutorialComplited = true;
            Data.IsTapOrTwoTutorialComplited = true;
            Data.LastRewardShareDate = ShareDate;
            Data.MadedStepsCount = 11;
            Data.MadedReverceCount = 12;
            Data.MadedRotateCount = 13;
            Data.MadedReviveCount = 4;
            Data.MadedDailyCount = 5;
            Engine.Shutdown();
        }

        public static void NextRun(string folder)
        {
            var output = Output(() => Play.Boot(folder));
            Assert.DoesNotContain("It's first login", output);
            Assert.DoesNotContain("Haven't been loaded player profile", output);

            Assert.Equal(17, (int)Session.LivesNumber);
            Assert.Equal(42, (int)Session.InfiniteLevelBestScore);
            Assert.Equal("shaman_character", (string)Session.CurrentCharacterId);
            Assert.Equal(new[] { "default_boys_character", "shaman_character" }, Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            Assert.Equal(new[] { "shaman_character" }, Session.OpenedAchievements.ConvertAll(id => (string)id));
            Assert.True(Data.IsSoundMuted);
            Assert.True(Data.IsMusicMuted);
            Assert.Equal(PlayerCharacterStepController.StepVariation.TapOrTwoByButtons, Data.ControlType);
            Assert.True(Data.IsButtonsTutorialComplited && Data.IsTapOrTwoTutorialComplited);
            Assert.Equal(ShareDate, Data.LastRewardShareDate);
            Assert.Equal(new[] { 11, 12, 13, 4, 5 }, new[] { (int)Data.MadedStepsCount, (int)Data.MadedReverceCount,
                (int)Data.MadedRotateCount, (int)Data.MadedReviveCount, (int)Data.MadedDailyCount });
        }

        [Fact]
        public void PauseSavesTheProfile()
        {
            if (Isolated.Enter()) return;
            Play.Boot();

            Session.LivesNumber = 9;
            Assert.NotEqual(9, ObscuredPrefs.GetInt(LivesKey));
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
            Play.Until(() => scene.HudCanvas.gameObject.activeInHierarchy, "the timed game's HUD");
            Assert.Null(NavigationController.CurrentPopup);
        }

        // Also the slip: a list default handed out as the list itself took the unlocked character in.
        [Fact]
        public void DebugMenuClearsTheSavedProfileToItsDefaults()
        {
            if (Isolated.Enter()) return;
            BootWithDebugMenu();
            Session.LivesNumber = 9;
            ServicesLocator.AchivementService.OpenAchievementByCharacterId("shaman_character");
            Assert.Contains("shaman_character", Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            Engine.Broadcast("OnApplicationPause", true);
            Assert.True(ObscuredPrefs.HasKey(LivesKey));

            Assert.True(SingletonGameObject<GameDebugMenu>.Instance.Invoke("Clear user profile"));

            Assert.False(ObscuredPrefs.HasKey(LivesKey));
            Assert.Equal(3, (int)Session.LivesNumber);
            Assert.Equal(new[] { "default_boys_character" }, Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            Assert.Empty(Session.OpenedAchievements);

            ServicesLocator.AchivementService.OpenAchievementByCharacterId("shaman_character");
            SingletonGameObject<GameDebugMenu>.Instance.Invoke("Clear user profile");
            Assert.Equal(new[] { "default_boys_character" }, Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
        }

        #region Helpers

        // The Launcher scene with its debug-menu switch on, from a copy of the scene descriptions.
        private static void BootWithDebugMenu()
        {
            var folder = Play.NewDataFolder();
            var scenes = Directory.CreateDirectory(Path.Combine(folder, "Scenes")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(Play.Root, "stubs", "Scenes")))
            {
                File.WriteAllText(Path.Combine(scenes, Path.GetFileName(file)),
                    File.ReadAllText(file).Replace("\"_debugMenu\": false", "\"_debugMenu\": true"));
            }
            Engine.Init(Path.Combine(Play.Root, "src", "Assets"), folder, scenes);
            Engine.LoadScene("Launcher");
            Assert.True(SingletonGameObject<GameDebugMenu>.IsInitialized);
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu");
        }

        private static string Output(Action action)
        {
            var old = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return output.ToString();
        }

        // Runs a public static body of this class with the data folder in a fresh copy of the game, as Isolated
        // does for a test: one start of the app per call.
        private static void RunFresh(string body, string folder)
        {
            var own = typeof(ProfileTests).Assembly;
            var context = new FreshContext(Path.GetDirectoryName(own.Location));
            try
            {
                var type = context.LoadFromAssemblyPath(own.Location).GetType(typeof(ProfileTests).FullName);
                type.GetMethod(body).Invoke(null, new object[] { folder });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                context.Unload();
            }
        }

        private sealed class FreshContext : AssemblyLoadContext
        {
            private readonly string _folder;

            public FreshContext(string folder) : base(isCollectible: true)
            {
                _folder = folder;
            }

            protected override Assembly Load(AssemblyName name)
            {
                return Array.IndexOf(new[] { "Game", "UnityEngine", "Plugins", "Game.Tests" }, name.Name) >= 0
                    ? LoadFromAssemblyPath(Path.Combine(_folder, name.Name + ".dll"))
                    : null;
            }
        }

        #endregion
    }
}
