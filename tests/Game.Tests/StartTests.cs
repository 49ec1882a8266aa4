/*
 * Boots the game once and checks the resulting state: a loaded player profile with three lives,
 * the default boys character in the settings, the concrete audio, store and Facebook services
 * registered, and the infinite-game scene holding a current level block while the main menu popup
 * is open.
 */
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.Services.Audio;
using Assets.Game.Scripts.Services.IAPsStore;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class StartTests
    {
        [Fact]
        public void BootReachesTheMainMenuOverTheFirstBlock()
        {
            // The test stops here when Isolated.Enter() returns true, so the boot and assertions
            // run only when it returns false.
            if (Isolated.Enter()) return;
            Play.Boot();

            var storage = ServicesLocator.GameStorageService;
            // IsLoaded is read through a cast to StorageHandlerBase, which throws
            // InvalidCastException if the profile is of another type.
            Assert.True(((StorageHandlerBase)storage.PlayerProfile).IsLoaded);
            Assert.Equal(3, (int)storage.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber);
            Assert.Contains(storage.GameSettings.GetContainer<PlayerCharactersSettingsContainer>().CharatersConfigs, c => c.Id == "default_boys_character");
            Assert.IsType<AudioToolkitService>(ServicesLocator.AudioService);
            Assert.IsType<CzIapStoreService>(ServicesLocator.IapStoreService);
            Assert.IsType<CzFacebookService>(ServicesLocator.FacebookService);

            var scene = Object.FindObjectOfType<InfinitGameSceneHandler>();
            Assert.NotNull(scene);
            Assert.NotNull(scene.GameFieldHandler.LevelPathHandler.CurrentLevelBlock);
            Assert.True(Play.IsOpen(PopupType.MainMenu));
        }
    }
}
