/*
 * Drives the shop through the main menu, character selection, settings, pause and game-over
 * popups, and calls the store classes directly. A purchase succeeds only when
 * SetNextPurchaseSucceeds(true) is called first, and a video pays only after
 * SetNextVideoRewarded(true). Otherwise the purchase fails and no video is available. Buttons and
 * labels are found by GameObject name, inactive ones included, through ButtonNamed and Label.
 * Handlers on the store and ads events let a test check the interface while an operation is still
 * running. LateBillingStore lets a test choose the order in which the store's initialisation and
 * inventory answers arrive.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI.PopUps;
using Assets.PrisaNor.Plugins;
using Assets.PrisaNor.Plugins.InAppStores;
using CodeStage.AntiCheat.ObscuredTypes;
using DaltavikGames.Unity;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using Prime31;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class ShopTests
    {
        /// <summary>
        /// The same saved-lives key that the profile tests read, used here to check that a bought
        /// pack reached storage.
        /// </summary>
        private const string LivesKey = "PlayerProfile_GameSessionDataContainer__livesNumber_key";

        [Fact]
        public void BoughtLivesPackAddsItsLivesAndIsSaved()
        {
            if (Isolated.Enter()) return;
            var menu = OpenShop();
            var ads = ButtonNamed(menu, "ShowAdsButton");
            var buy = ButtonNamed(menu, "BuyButton");
            var play = ButtonNamed(menu, "PlayButton");
            bool offWhileRunning = false;
            // The check runs inside EventPurchaseStarted, while the purchase is under way. A check
            // made only afterwards could not tell whether the ads, buy and play buttons were ever
            // switched off.
            ServicesLocator.IapStoreService.EventPurchaseStarted += info =>
                offWhileRunning = !ads.interactable && !buy.gameObject.activeInHierarchy && !play.interactable;

            GoogleIAB.SetNextPurchaseSucceeds(true);
            buy.onClick.Invoke();
            // The 3 default lives plus the pack's 10 give 13.
            Play.Until(() => (int)Play.Session.LivesNumber == 13, "the pack's 10 lives");

            Assert.True(offWhileRunning);
            Assert.True(ads.interactable && buy.gameObject.activeInHierarchy && play.interactable);
            Assert.Equal("13", Label(menu, "LivesLabel"));
            // Only the pause message writes the new total to storage.
            Engine.Broadcast("OnApplicationPause", true);
            Assert.Equal(13, ObscuredPrefs.GetInt(LivesKey));
        }

        [Fact]
        public void BuyButtonIsHiddenAtTheTapSoItCannotBuyTwice()
        {
            if (Isolated.Enter()) return;
            var buy = ButtonNamed(OpenShop(), "BuyButton");

            buy.onClick.Invoke();

            // The button is hidden within the tap's own call, before any frame passes, so a second
            // tap cannot reach it.
            Assert.False(buy.gameObject.activeInHierarchy);
        }

        [Fact]
        public void UnpaidLivesPackShowsTheFailureAndAddsNoLife()
        {
            if (Isolated.Enter()) return;
            var menu = OpenShop();
            bool failed = false;
            // No success was requested, so the purchase ends as PurchaseFailed and this handler
            // records it.
            ServicesLocator.IapStoreService.EventPurchaseComplited += (info, result) => failed = result == PurchaseResultType.PurchaseFailed;

            ButtonNamed(menu, "BuyButton").onClick.Invoke();
            Play.Until(() => failed, "the purchase to fail");

            // Lives stay at the default 3, and the message and re-enabled buttons show that the
            // shop recovered.
            Assert.Equal(3, (int)Play.Session.LivesNumber);
            Assert.Equal("Can't connect to the store. Please try again later.", Label(menu, "ConnectingLabel"));
            Assert.True(ButtonNamed(menu, "ShowAdsButton").interactable && ButtonNamed(menu, "PlayButton").interactable);
        }

        [Fact]
        public void BoughtCharacterIsUnlockedWithItsAchievementAndPlayed()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Play.Frame();
            ButtonNamed(NavigationController.CurrentPopup, "CharacterSelectionButton").onClick.Invoke();
            Play.Until(() => Play.IsOpen(PopupType.CharacterSelection), "the character selection");
            var popup = NavigationController.CurrentPopup;
            var buy = ButtonNamed(popup, "BuyButton");
            // The player swipes to the next character.
            var grid = popup.GetComponentInChildren<CharacterSelectionScrollList>();
            // A drag start, a normalized position of 0.2 and a drag end act as a swipe. The list
            // then settles on the next character, which is not owned, so its buy button appears.
            grid.OnBeginDrag(new PointerEventData(EventSystem.current));
            grid.ScrollRect.horizontalNormalizedPosition = 0.2f;
            grid.OnEndDrag(new PointerEventData(EventSystem.current));
            Play.Until(() => buy.gameObject.activeInHierarchy, "the buy button of Armor Brothers");
            Assert.Equal("Armor Brothers", Label(popup, "NameLabel"));

            buy.onClick.Invoke();
            // The first purchase is unpaid. The wait ends when buy is visible again and back is
            // interactable, and the character stays locked.
            Play.Until(() => buy.gameObject.activeInHierarchy && ButtonNamed(popup, "BackButton").interactable, "the unpaid purchase to end");
            Assert.DoesNotContain("armor_brothers_character", Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));

            // The second attempt is paid, so the play button replaces buy and both the character
            // and its achievement are unlocked.
            GoogleIAB.SetNextPurchaseSucceeds(true);
            buy.onClick.Invoke();
            var play = ButtonNamed(popup, "PlayButton");
            Play.Until(() => play.gameObject.activeInHierarchy, "the play button");
            Assert.Contains("armor_brothers_character", Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            Assert.Contains("armor_brothers_character", Play.Session.OpenedAchievements.ConvertAll(id => (string)id));

            // The old scene is kept so the wait can tell the new round's scene apart from it. The
            // new scene also needs its player character before Round.Start.
            var oldScene = Round.Scene;
            play.onClick.Invoke();
            Play.Until(() => Round.Scene != null && Round.Scene != oldScene && Round.Scene.PlayerCharacterHandler != null, "the new round");
            Round.Start();
            Assert.Equal("armor_brothers_character", Round.Character.CharacterId);
        }

        [Fact]
        public void FirstLaunchRestoresOwnedCharacterWithItsAchievement()
        {
            if (Isolated.Enter()) return;
            // The product is registered before boot, so the first-launch restore finds it; the
            // wait covers its later arrival.
            GoogleIAB.AddOwnedProduct("shaman_character");
            Play.Boot();
            Play.Until(() => Play.Session.OpenedCharactersIDsList.Any(id => id == "shaman_character"), "the restored character");
            Assert.Contains("shaman_character", Play.Session.OpenedAchievements.ConvertAll(id => (string)id));
        }

        [Fact]
        public void SettingsRestoreShowsTheResultAndKeepsTheStoreList()
        {
            if (Isolated.Enter()) return;
            var folder = Play.NewDataFolder();
            // A returning player (no first-launch restore) who owns a character and a product no longer listed.
            File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), "{\"firstLogin\": 0}");
            GoogleIAB.AddOwnedProduct("shaman_character");
            // The restore also receives a product that is not in the store list, and the list must
            // still offer shaman afterwards.
            GoogleIAB.AddOwnedProduct("retired_character");
            Play.Boot(folder);
            Play.Frame();
            var menu = NavigationController.CurrentPopup;
            ButtonNamed(menu, "SettingsButton").onClick.Invoke();
            var restore = ButtonNamed(menu, "RestoreButton");
            Play.Until(() => restore.gameObject.activeInHierarchy, "the settings panel");
            Assert.DoesNotContain("shaman_character", Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));

            restore.onClick.Invoke();
            Play.Until(() => Play.IsOpen(PopupType.OneButtonSimple), "the result popup");
            Assert.Equal("Your purchases have been restored.", Label(NavigationController.CurrentPopup, "Label"));
            Assert.Contains("shaman_character", Play.Session.OpenedCharactersIDsList.ConvertAll(id => (string)id));
            Assert.Contains("shaman_character", Play.Session.OpenedAchievements.ConvertAll(id => (string)id));
            Assert.True(ServicesLocator.IapStoreService.IsIAPAvaliable("shaman_character"));
        }

        [Fact]
        public void RestoreFromThePauseSettingsReturnsToThePauseAndTheRoundResumes()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.Start();
            ButtonNamed(Round.Scene.HudCanvas, "PauseButton").onClick.Invoke();
            Play.Until(() => Play.IsOpen(PopupType.Pause), "the pause");
            Play.Frame();

            ButtonNamed(NavigationController.CurrentPopup, "RestoreButton").onClick.Invoke();
            Play.Until(() => Play.IsOpen(PopupType.OneButtonSimple), "the result popup");
            ButtonNamed(NavigationController.CurrentPopup, "Button").onClick.Invoke();
            Play.Until(() => Play.IsOpen(PopupType.Pause), "the pause again");
            Play.Frame();
            ButtonNamed(NavigationController.CurrentPopup, "ResumeButton").onClick.Invoke();
            // Resuming has to clear IsPaused and also put Time.timeScale back to 1.
            Play.Until(() => !GameSceneHandler.IsPaused && Time.timeScale == 1f, "the round to resume", 8f);
        }

        [Fact]
        public void RewardedVideoAddsItsLivesWhileBackAndPlayAreOff()
        {
            if (Isolated.Enter()) return;
            var menu = OpenShop();
            var play = ButtonNamed(menu, "PlayButton");
            var time = ButtonNamed(menu, "TimeGameButton");
            bool playOffWhileOpen = false;
            ServicesLocator.AdsService.OnAdOpened += () =>
            {
                // This runs while the video is on screen. It records whether play and time game
                // were off, then presses back during the video, and the shop must still be open
                // afterwards.
                playOffWhileOpen = !play.interactable && !time.interactable;
                // The player presses back while the video plays.
                Input.PressKey(KeyCode.Escape);
            };

            Daltavik.SetNextVideoRewarded(true);
            ButtonNamed(menu, "ShowAdsButton").onClick.Invoke();
            // The 3 default lives plus the video's 2 give 5.
            Play.Until(() => (int)Play.Session.LivesNumber == 5, "the 2 lives of the video");
            // Time for a back key's toggle animation to close the shop panel.
            Play.For(1f);

            Assert.True(playOffWhileOpen);
            Assert.Equal(MenuPopUpBase.MenuStates.Shop, menu.MenuState);
            Assert.True(play.interactable && time.interactable);
            Assert.Equal("You got 2 extra lives!", Label(menu, "AdsInformationLabel"));
        }

        [Fact]
        public void VideoButtonSaysSoWhenNoAdIsAvailable()
        {
            if (Isolated.Enter()) return;
            var menu = OpenShop();
            bool answered = false;
            // No video was requested, so the ads service answers through OnError.
            ServicesLocator.AdsService.OnError += () => answered = true;

            ButtonNamed(menu, "ShowAdsButton").onClick.Invoke();
            Play.Until(() => answered, "the ads service's answer");

            Assert.Equal("No video is available right now.", Label(menu, "AdsInformationLabel"));
            Assert.Equal(3, (int)Play.Session.LivesNumber);
        }

        [Fact]
        public void AVideoAtTheGameOverAfterNoVideoInTheMenusShopPaysOnce()
        {
            if (Isolated.Enter()) return;
            var menu = OpenShop();
            bool answered = false;
            ServicesLocator.AdsService.OnError += () => answered = true;
            ButtonNamed(menu, "ShowAdsButton").onClick.Invoke();
            Play.Until(() => answered, "no video");
            Round.PastTutorial();
            Round.Start();
            var gameOver = GameOverTests.Die();
            ButtonNamed(gameOver, "ShopButton").onClick.Invoke();
            Play.Until(() => ButtonNamed(gameOver, "ShowAdsButton").gameObject.activeInHierarchy, "the game over's shop");

            Daltavik.SetNextVideoRewarded(true);
            ButtonNamed(gameOver, "ShowAdsButton").onClick.Invoke();
            // The half-second wait gives a second payment time to appear. Lives must stay at 5, so
            // the reward is paid once even though the menu's shop asked earlier.
            Play.Until(() => (int)Play.Session.LivesNumber >= 5, "the 2 lives of the video");
            Play.For(0.5f);
            Assert.Equal(5, (int)Play.Session.LivesNumber);
        }

        [Fact]
        public void ConnectingDuringInitCallsBackOnce()
        {
            if (Isolated.Enter()) return;
            var store = new LateBillingStore();
            store.Init(new List<IapInfo>(), string.Empty, string.Empty);
            int calls = 0;

            // Inventory answers arrive both before and after the billing-support answer, and the
            // callback must run only once across all three.
            store.ConnectToStore(isConnected => calls++);
            store.AnswerInventory();
            store.AnswerBillingSupported();
            store.AnswerInventory();

            Assert.Equal(1, calls);
        }

        // Regression: a connect asked for while another was under way was dropped, never called back.
        [Fact]
        public void ConnectingTwiceCallsBothBack()
        {
            if (Isolated.Enter()) return;
            var store = new LateBillingStore();
            store.Init(new List<IapInfo>(), string.Empty, string.Empty);
            // Billing support is answered first, then two connects wait on one inventory answer;
            // each callback must receive true.
            store.AnswerBillingSupported();
            var answers = new List<bool>();

            store.ConnectToStore(answers.Add);
            store.ConnectToStore(answers.Add);
            store.AnswerInventory();

            Assert.Equal(new[] { true, true }, answers);
        }

        [Fact]
        public void PurchaseWithoutConnectionReportsTheProduct()
        {
            if (Isolated.Enter()) return;
            // Never initialised: billing is off, as after billingNotSupportedEvent, so connecting fails.
            var store = new GooglePlayIapStore();
            var pack = new LivesIAPInfo { StoreId = "lives_pack_10", IapType = IapInfo.IapTypeCode.Consumable };
            StoreIapInfo reported = null;
            // The result starts as success and reported starts null, so the assertions pass only
            // if the callback ran and changed both.
            var result = PurchaseResultType.PurchaseSuccessfull;

            store.Purchase(pack, (info, purchaseResult, message) =>
            {
                reported = info;
                result = purchaseResult;
            });

            Assert.Equal(PurchaseResultType.ConnectingFailed, result);
            Assert.Equal("lives_pack_10", reported?.StoreId);
        }

        private static MainMenuPopUp OpenShop()
        {
            Play.Boot();
            Play.Frame();
            var menu = (MainMenuPopUp)NavigationController.CurrentPopup;
            ButtonNamed(menu, "ShopButton").onClick.Invoke();
            var buy = ButtonNamed(menu, "BuyButton");
            Play.Until(() => menu.MenuState == MenuPopUpBase.MenuStates.Shop && buy.gameObject.activeInHierarchy, "the shop");
            return menu;
        }

        private static Button ButtonNamed(Component popup, string name)
        {
            // Inactive children are included, so hidden buttons are found. First throws when no
            // button has the name, which fails the test.
            return popup.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == name);
        }

        private static string Label(Component popup, string name)
        {
            // Inactive labels are included, so text can be read from panels that are not shown.
            return popup.GetComponentsInChildren<CLabel>(true).First(l => l.gameObject.name == name).Text;
        }

        /// <summary>
        /// A store whose inventory answer comes before its billing-support answer (two separate answers of a store).
        /// </summary>
        private sealed class LateBillingStore : IapStoreBase
        {
            public override string ApplicationUri
            {
                // Overridden with an empty value; nothing in these tests reads it.
                get { return string.Empty; }
            }

            public void AnswerInventory()
            {
                // Success is reported only while a connect is pending, so an inventory answer with
                // no one waiting calls nothing.
                if (IsConnecting)
                {
                    OnConnected(true);
                }
            }

            public void AnswerBillingSupported()
            {
                // Billing is marked usable and initialisation finished, then the queued OnInit
                // actions run once. Clearing the queue stops a later answer from running them
                // again.
                IsCanMakePaiments = true;
                IsIniting = false;
                OnInit.ForEach(action => action());
                OnInit.Clear();
            }
        }
    }
}
