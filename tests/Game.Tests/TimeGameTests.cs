/*
 * Drives the timed game end to end through the real UI. OpenTimedGame presses the main menu
 * button, waits for the timed scene and returns a live list of block names filled by the path's
 * block event. The Scene, Hud and Lives helpers read the current objects on each access, so they
 * are valid only after the timed scene has loaded. The tests step the character panel by panel,
 * move the clock with Engine.Frame, and check the score, the timer, lives paid at the end of a
 * round, and navigation between popups.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.Services;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class TimeGameTests
    {
        /// <summary>
        /// The cast throws if another scene is active, so this is used only after OpenTimedGame has
        /// waited for the timed scene.
        /// </summary>
        private static TimeGameSceneHandler Scene
        {
            get { return (TimeGameSceneHandler)Round.Scene; }
        }

        private static TimeGameHUDCanvas Hud
        {
            get { return (TimeGameHUDCanvas)Scene.HudCanvas; }
        }

        /// <summary>
        /// Read from the profile each time, so an assertion sees any lives paid since the last
        /// read.
        /// </summary>
        private static int Lives
        {
            get { return ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameSessionDataContainer>().LivesNumber; }
        }

        [Fact]
        public void TimedRoundFromTheMainMenuPaysItsLivesOnceWhenTheClockRunsOutAndPlayThenLoadsTheInfiniteGame()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Assert.Equal("time_block_1", OpenTimedGame()[0]);
            Round.Start();
            // Only the label's prefix is checked, so the seconds past it can vary with frame
            // timing.
            Play.For(0.2f);
            Assert.StartsWith("00:29:", Hud.EndGameTimerLabel.Text);

            // One step onto the first life panel sets the score to 1, and the HUD label shows it.
            Round.Step(1);
            Assert.Equal(1, Scene.CurrentScore);
            Assert.Equal("1", Hud.LivesScoreLabel.Text);

            // Tick gives the seconds left, so a single frame of that length plus 0.1 runs the
            // clock out at once.
            Engine.Frame(Scene.EndGameTimer.Tick() + 0.1f);
            Play.Until(() => Play.IsOpen(PopupType.TimeGameOver), "the timed game over");
            // The boot gives 3 lives, so 4 means the round's one point was paid exactly once.
            Assert.Equal(4, Lives);
            Assert.False(Round.Character.MovementHandler.IsStarted);

            Click("CharacterSelectionButton");
            Play.Until(() => Play.IsOpen(PopupType.CharacterSelection), "the character selection");
            Play.Frame();
            Click("BackButton");
            Play.Until(() => Play.IsOpen(PopupType.TimeGameOver), "the timed game over again");
            Play.Frame();
            // Going to character selection and back must not pay the round again, so lives stay at
            // 4.
            Assert.Equal(4, Lives);

            Click("HomeButton");
            Play.Until(() => Play.IsOpen(PopupType.MainMenu), "the main menu");
            Play.Frame();
            Assert.Equal(4, Lives);
            Click("PlayButton");
            // Each condition is required: the infinite scene, its active HUD and no popup left
            // open.
            Play.Until(() => Round.Scene is InfinitGameSceneHandler && Round.Scene.HudCanvas.gameObject.activeInHierarchy
                && NavigationController.CurrentPopup == null, "the infinite game");
        }

        // Two panels a step: time_block_1 (lives at 2, 10; Time at 4), then time_block_2 from 12 (life at 16, Dead at 18).
        [Fact]
        public void TimedRoundWalksItsBlocksInOrderAddsTimeAndEndsOnDeathWithoutRevive()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var blocks = OpenTimedGame();
            Round.Start();

            Round.Step(1);
            // The absolute end time, the seconds left plus the current time, so the check below
            // holds however long the step took.
            float end = Scene.EndGameTimer.Tick() + Time.time;
            Assert.Equal(PanelType.Time, Round.Step(1).PanelType);
            // The Time panel pushes the end 5 seconds later; the comparison uses 2 decimal places.
            Assert.Equal(end + 5f, Scene.EndGameTimer.Tick() + Time.time, 2);

            for (int i = 0; i < 6; i++)
            {
                Round.Step(1);
            }
            Assert.Equal(new[] { "time_block_1", "time_block_2" }, blocks.Take(2));
            // Eight steps reach 16 and pass three life panels, while the Time panel adds nothing
            // to the score.
            Assert.Equal(3, Scene.CurrentScore);
            Assert.Equal(PanelType.Dead, Round.Step(1).PanelType);

            Play.Until(() => Play.IsOpen(PopupType.TimeGameOver), "the timed game over");
            // Three points on top of the 3 lives from the boot give 6.
            Assert.Equal(6, Lives);
            // A 40-second jump lies past any remaining time, so a revive or a second payment would
            // show here; neither happens.
            Engine.Frame(40f);
            Play.For(0.5f);
            Assert.True(Play.IsOpen(PopupType.TimeGameOver));
            Assert.Equal(6, Lives);
            Assert.False(Round.Character.MovementHandler.IsStarted);
        }

        #region Helpers

        // The main menu's timed-game button; returns the names of the blocks the path gets, as it gets them.
        private static List<string> OpenTimedGame()
        {
            // Press the button first, then wait until the scene has a player character before
            // touching its path.
            Click("TimeGameButton");
            Play.Until(() => Round.Scene is TimeGameSceneHandler && Round.Scene.PlayerCharacterHandler != null, "the timed game");
            // The block that already exists is recorded by hand, because the event fires only for
            // blocks created afterwards.
            var blocks = new List<string> { Round.Path.CurrentLevelBlock.Name };
            Round.Path.EventBlockWillInstanted += (point, block) => blocks.Add(block.Name);
            // The returned list keeps filling as the path creates blocks, so the caller reads it
            // after stepping.
            return blocks;
        }

        private static void Click(string button)
        {
            // Inactive children are searched too, and First throws when no button has that name;
            // onClick.Invoke runs the listeners whether or not the button is interactable.
            NavigationController.CurrentPopup.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == button).onClick.Invoke();
        }

        #endregion
    }
}
