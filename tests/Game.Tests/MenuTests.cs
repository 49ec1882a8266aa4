/*
 * Drives the main menu, its popups, the pause flow and the back key through button clicks and
 * frames, and checks the states they reach. Buttons are found by GameObject name under a root and
 * their onClick is invoked directly. Open clicks a button on the current popup and waits for a
 * popup type; Toggle clicks a menu toggle and waits for both the menu state and the toggle to be
 * interactable again. Menu reads the current popup as a MainMenuPopUp, so it is valid only while
 * the main menu is on top.
 */
using System.Diagnostics;
using System.Linq;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI;
using Assets.Game.Scripts.UI.PopUps;
using Assets.Game.Scripts.UI.PopUps.InfinitGameOverPopup;
using DailyTasks;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using MenuStates = Assets.Game.Scripts.UI.PopUps.MenuPopUpBase.MenuStates;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class MenuTests
    {
        private static MainMenuPopUp Menu
        {
            // The cast throws if another popup is on top and gives null when no popup is open.
            get { return (MainMenuPopUp)NavigationController.CurrentPopup; }
        }

        [Fact]
        public void MainMenuOpensOnePanelAtATimeShowsTheLivesAndPlays()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var menu = Menu;
            var shop = menu.GetComponentInChildren<UIShop>(true);
            var settings = menu.GetComponentInChildren<UISettings>(true);
            // A fresh profile shows 3 lives.
            Assert.Equal("3", Label(menu, "LivesLabel").Text);

            Toggle(menu, "ShopButton", MenuStates.Shop);
            Assert.True(shop.IsOpened);
            Click(menu, "SettingsButton");
            Play.For(0.3f);
            Assert.Equal(MenuStates.Shop, menu.MenuState);
            // While the shop is open, clicking Settings leaves the state at Shop and the settings
            // closed: one panel at a time.
            Assert.False(settings.IsOpened);
            // Clicking the shop button again closes it back to Clear.
            Toggle(menu, "ShopButton", MenuStates.Clear);
            Assert.False(shop.IsOpened);

            Toggle(menu, "SettingsButton", MenuStates.Settings);
            Assert.True(settings.IsOpened && settings.Elements.activeInHierarchy);
            Toggle(menu, "SettingsButton", MenuStates.Clear);
            Assert.False(settings.IsOpened);

            Toggle(menu, "TasksButton", MenuStates.Daily);
            Assert.True(DailyTasksManager.Instance.IsOpenedAllTasks);
            Toggle(menu, "TasksButton", MenuStates.Clear);
            Assert.False(DailyTasksManager.Instance.IsOpenedAllTasks);

            Play.Session.LivesNumber = 12;
            // The label follows the session's lives number with no menu action in between.
            Assert.Equal("12", Label(menu, "LivesLabel").Text);

            var scene = Round.Scene;
            Click(menu, "PlayButton");
            Play.Until(() => scene.HudCanvas.gameObject.activeInHierarchy && NavigationController.CurrentPopup == null, "the HUD");
            // Play must show the HUD of the same scene object, not of a reloaded scene.
            Assert.Same(scene, Round.Scene);
        }

        [Fact]
        public void CharacterSelectionBrowsesTheCharactersOffersTheLockedAndPlaysAnOwnedOne()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // The achievement is opened before the popup, so Armor Brothers later shows as
            // playable.
            ServicesLocator.AchivementService.OpenAchievementByCharacterId("armor_brothers_character");
            var popup = Open("CharacterSelectionButton", PopupType.CharacterSelection);
            Assert.Equal("Boys", Label(popup, "NameLabel").Text);
            Assert.Equal("2 / 6", Label(popup, "CountLabel").Text);
            Assert.True(Shown(popup, "PlayButton"));

            Play.Browse(popup, 2);
            Assert.Equal("Anti-Turns", Label(popup, "NameLabel").Text);
            Assert.Equal("Rotating panels don't turn their world.", Label(popup, "SpecLabel").Text);
            Assert.Equal("Turn the world 50 times to unlock\n0% done", Label(popup, "DescriptionLabel").Text);
            // For a locked character the unlock description with its progress and the buy button
            // show, and the play button is hidden.
            Assert.True(Shown(popup, "DescriptionLabel") && Shown(popup, "BuyButton"));
            Assert.Equal("0.00", popup.GetComponentsInChildren<CButton>(true).First(b => b.gameObject.name == "BuyButton").Text);
            Assert.False(Shown(popup, "PlayButton"));

            Play.Browse(popup, 1);
            Assert.Equal("Armor Brothers", Label(popup, "NameLabel").Text);
            Assert.True(Shown(popup, "PlayButton"));
            // For an owned character it is the other way round.
            Assert.False(Shown(popup, "BuyButton") || Shown(popup, "DescriptionLabel"));

            var old = Round.Scene;
            Click(popup, "PlayButton");
            // Playing from here loads a new scene: waits for a scene other than the old one, with
            // a character, the HUD shown and no popup.
            Play.Until(() => Round.Scene != null && Round.Scene != old && Round.Scene.PlayerCharacterHandler != null
                && Round.Scene.HudCanvas.gameObject.activeInHierarchy && NavigationController.CurrentPopup == null, "the infinite game again");
            // The choice is saved to the session and used by the new round's character.
            Assert.Equal("armor_brothers_character", (string)Play.Session.CurrentCharacterId);
            Assert.Equal("armor_brothers_character", Round.Character.CharacterId);
        }

        [Fact]
        public void CharacterSelectionOpenedAgainHighlightsOnlyTheCurrentCharacter()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var popup = Open("CharacterSelectionButton", PopupType.CharacterSelection);
            Play.Browse(popup, 2);
            Click(popup, "BackButton");
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu");
            // The selection was browsed and closed without playing; on reopening only the default
            // character may be highlighted.
            popup = Open("CharacterSelectionButton", PopupType.CharacterSelection);
            // A preview counts as highlighted when any animator under it, inactive ones included,
            // has IsHighLighted set.
            var highlighted = popup.GetComponentsInChildren<CharacterPrewievElement>(true)
                .Where(c => c.GetComponentsInChildren<Animator>(true).Any(a => a.GetBool("IsHighLighted"))).Select(c => c.CharacterId);
            Assert.Equal(new[] { "default_boys_character" }, highlighted);
        }

        [Fact]
        public void SimplePopupsCallTheirOpenedCallback()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            BasePopup one = null, two = null;
            // Each callback stores the popup it receives; each open is waited for through its
            // callback.
            NavigationController.OpenOneButtonSimplePopUp("one", null, false, true, p => one = p);
            Play.Until(() => one != null, "the one-button popup's callback");
            NavigationController.OpenTwoButtonSimplePopUp("two", null, null, false, true, p => two = p);
            Play.Until(() => two != null, "the two-button popup's callback");
            // The second popup must be the one on top.
            Assert.True(Play.IsOpen(PopupType.TwoButtonSimple));
        }

        [Fact]
        public void PauseResumesAfterTheCountdownAndHomeCompletesTheLevel()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.Start();
            var hud = Round.Scene.HudCanvas;

            Click(hud, "PauseButton");
            Play.Until(() => Play.IsOpen(PopupType.Pause), "the pause");
            Assert.True(GameSceneHandler.IsPaused);
            Assert.Equal(0f, Time.timeScale);
            // Pause stops time and hides the HUD.
            Assert.False(hud.gameObject.activeSelf);

            Click(NavigationController.CurrentPopup, "ResumeButton");
            // Resume closes the popup and brings the HUD back while the game stays paused with the
            // countdown shown.
            Play.Until(() => hud.gameObject.activeInHierarchy && NavigationController.CurrentPopup == null, "the HUD");
            // The countdown is timed on the wall clock, since it runs while timeScale is 0.
            var countdown = Stopwatch.StartNew();
            Assert.True(GameSceneHandler.IsPaused);
            Assert.True(Label(hud, "TimerLabel").gameObject.activeSelf);
            Play.Until(() => !GameSceneHandler.IsPaused, "the countdown", 5f);
            // The countdown lasts between 2.5 and 3.5 s, then time runs at 1 and the level moves.
            Assert.InRange(countdown.Elapsed.TotalSeconds, 2.5, 3.5);
            Assert.False(Label(hud, "TimerLabel").gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(GameSceneHandler.IsLevelMovingStarted);

            Click(hud, "PauseButton");
            Play.Until(() => Play.IsOpen(PopupType.Pause), "the pause");
            Click(NavigationController.CurrentPopup, "HomeButton");
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu");
            // Home returns to the menu with pause and level movement reset and time at normal
            // speed, and the movement handler no longer started.
            Assert.False(GameSceneHandler.IsPaused || GameSceneHandler.IsLevelMovingStarted);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Round.Character.MovementHandler.IsStarted);
        }

        [Fact]
        public void ControlSettingsFromTheSettingsPanelSetTheControlsOfTheNextRound()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // The control settings button sits in the settings panel, so the panel is opened
            // first.
            Toggle(Menu, "SettingsButton", MenuStates.Settings);
            var popup = Open("ControlSettingsButton", PopupType.ControlSettings);
            var byTap = popup.GetComponentsInChildren<CToggleButton>(true).First(b => b.gameObject.name == "ControlByTapButton");
            // The tap option is not interactable while it is the chosen one.
            Assert.False(byTap.Interactable);

            Click(popup, "ControlByButtonsButton");
            Play.Until(() => Play.Data.ControlType == PlayerCharacterStepController.StepVariation.TapOrTwoByButtons, "the control type");
            // Choosing buttons makes the tap option interactable again.
            Assert.True(byTap.Interactable);

            // The new control type must reach the next round's HUD and step controller.
            Round.PastTutorial();
            var hud = Round.Scene.HudCanvas;
            Round.Start();
            Assert.True(Shown(hud, "ButtonControls"));
            var step = Round.Character.MovementHandler.StepController;
            Assert.Equal(PlayerCharacterStepController.StepVariation.TapOrTwoByButtons, step.ControlVariation);
            Round.Touch();
            Assert.Equal(0, step.StepMultiplier);
            Click(hud, "DoubleStepButton");
            Assert.Equal(2, step.StepMultiplier);
        }

        [Fact]
        public void SoundTogglesSaveTheMuteFlagsAndSetTheCategoryVolumes()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var menu = Menu;
            Toggle(menu, "SettingsButton", MenuStates.Settings);
            // Sounds start at full volume.
            Assert.Equal(1f, Volume("GameSounds"));

            Click(menu, "SoundButton");
            Click(menu, "MusicButton");
            // Each click flips one mute flag; waits until both are set.
            Play.Until(() => Play.Data.IsSoundMuted && Play.Data.IsMusicMuted, "the mute flags");
            Assert.Equal(0f, Volume("GameSounds"));
            Assert.Equal(0f, Volume("GameMusic"));

            Click(menu, "SoundButton");
            Click(menu, "MusicButton");
            Play.Until(() => !Play.Data.IsSoundMuted && !Play.Data.IsMusicMuted, "the mute flags off");
            Assert.Equal(1f, Volume("GameSounds"));
            // Unmuted music returns to MenuMusicVolume from the balance settings, not to 1.
            Assert.Equal((float)ServicesLocator.GameStorageService.GameSettings.GetContainer<GameDataBalanceContainer>().MenuMusicVolume, Volume("GameMusic"));
        }

        [Fact]
        public void BackKeyClosesWhatIsOnTopQuitsFromTheMenuPausesResumesAndCancelsTheRevive()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var menu = Menu;
            Toggle(menu, "ShopButton", MenuStates.Shop);
            Back();
            // Back on the menu with the shop open closes the shop first.
            Play.Until(() => menu.MenuState == MenuStates.Clear && !menu.GetComponentInChildren<UIShop>(true).IsOpened, "the shop to close");

            Open("CharacterSelectionButton", PopupType.CharacterSelection);
            Back();
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu again");
            Play.For(0.5f);
            // After half a second on the menu nothing has asked to quit yet.
            Assert.False(Engine.QuitRequested);
            Back();
            // With nothing else open, Back on the main menu asks to quit.
            Assert.True(Engine.QuitRequested);

            Round.PastTutorial();
            Round.Start();
            Back();
            Play.Until(() => Play.IsOpen(PopupType.Pause), "the pause");
            // In a round Back opens the pause, and Back again resumes into the countdown.
            Back();
            Play.Until(() => Round.Scene.HudCanvas.gameObject.activeInHierarchy && NavigationController.CurrentPopup == null, "the countdown");
            Assert.True(GameSceneHandler.IsPaused);
            Assert.True(Label(Round.Scene.HudCanvas, "TimerLabel").gameObject.activeSelf);

            Play.Until(() => !GameSceneHandler.IsPaused, "the end of the countdown", 5f);
            Round.StepOnto(PanelType.Dead);
            Play.Until(() => Play.IsOpen(PopupType.InfinitGameOver), "the game over");
            var gameOver = (InfinitGameOverPopup)NavigationController.CurrentPopup;
            Play.Until(() => gameOver.ReviveDialog.IsOpen, "the revive dialog");
            // Half a second more shows the revive dialog stays open by itself.
            Play.For(0.5f);
            Assert.True(gameOver.ReviveDialog.IsOpen);
            Back();
            Play.Until(() => !gameOver.ReviveDialog.IsOpen, "the revive dialog to close");
            // Back closes only the revive dialog; the game-over popup stays.
            Assert.True(Play.IsOpen(PopupType.InfinitGameOver));
        }

        [Fact]
        public void PopupsOpenedFromTheMainMenuBringItBackWhenTheyClose()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var popup = Open("CharacterSelectionButton", PopupType.CharacterSelection);
            Click(popup, "BackButton");
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu after the characters");

            popup = Open("CompetitionView", PopupType.Scoreboard);
            Click(popup, "CloseButton");
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu after the scoreboard");

            Open("ShareButton", PopupType.ShareScreen);
            // The share screen goes back to the main menu without any click.
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu after the share screen");

            Toggle(Menu, "SettingsButton", MenuStates.Settings);
            popup = Open("ControlSettingsButton", PopupType.ControlSettings);
            Click(popup, "CloseButton");
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu after the control settings");
            // After the control settings close, the main menu has no panel open.
            Assert.Equal(MenuStates.Clear, Menu.MenuState);
        }

        #region Helpers

        private static void Click(Component root, string name)
        {
            // Finds inactive buttons too and invokes onClick even on a hidden or non-interactable
            // button; First throws if none has the name.
            root.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == name).onClick.Invoke();
        }

        private static CLabel Label(Component root, string name)
        {
            return root.GetComponentsInChildren<CLabel>(true).First(l => l.gameObject.name == name);
        }

        private static bool Shown(Component root, string name)
        {
            // True only when the named object and all its parents are active.
            return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject.activeInHierarchy;
        }

        private static float Volume(string category)
        {
            return ServicesLocator.AudioService.GetCategory(category).Volume;
        }

        private static void Back()
        {
            // One frame runs after the press so it is handled before Back returns.
            Input.PressKey(KeyCode.Escape);
            Play.Frame();
        }

        // A button of the current popup that opens another popup; returns it once open, its buttons started.
        private static BasePopup Open(string button, PopupType type)
        {
            Click(NavigationController.CurrentPopup, button);
            // The wait is labelled with the popup type's name.
            Play.Until(() => Play.IsOpen(type), type.ToString());
            Play.Frame();
            return NavigationController.CurrentPopup;
        }

        // A menu toggle; returns once the menu is in the state and the toggle is enabled again.
        private static void Toggle(MenuPopUpBase menu, string button, MenuStates state)
        {
            Click(menu, button);
            var toggle = menu.GetComponentsInChildren<CToggleButton>(true).First(b => b.gameObject.name == button);
            // The wait is labelled with the state and button, as "Shop by ShopButton".
            Play.Until(() => menu.MenuState == state && toggle.Interactable, state + " by " + button);
        }


        #endregion
    }
}
