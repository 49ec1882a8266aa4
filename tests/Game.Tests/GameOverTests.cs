/*
 * Plays infinite-mode rounds to a game over, then checks the popup and the paid revive. The tests
 * cover the score and best labels, the lives charged and the doubling cost, and the immunity after
 * a revive. They also cover the return from character selection, the tutorial and no-lives cases,
 * replay, and the revives achievement. Die lands the character on a Dead panel and returns the
 * opened InfinitGameOverPopup. The file's Click presses a named button and then advances one
 * frame, so the next assertion sees its effect.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI.PopUps;
using Assets.Game.Scripts.UI.PopUps.InfinitGameOverPopup;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class GameOverTests
    {
        [Fact]
        public void ADeadPanelEndsTheRoundAndAPaidReviveStandsTheCharacterUpAgain()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            // A best of 100 lies above this short round's score, so the best label keeps showing
            // 100.
            Play.Session.InfiniteLevelBestScore = 100;
            Round.Start();
            Round.StepOnto(PanelType.Usual);
            Round.StepOnto(PanelType.Usual);
            var popup = Die();
            int score = Round.Scene.CurrentScore;

            Assert.True(score > 0);
            Assert.Equal(score.ToString(), Label(popup, "ScoreLabel").Text);
            Assert.EndsWith(" 100", Label(popup, "BestScoreLabel").Text);
            Assert.Equal(100, (int)Play.Session.InfiniteLevelBestScore);
            Assert.True(Child(popup, "ReviveButton").activeInHierarchy);

            var states = new List<PlayerCharacterState>();
            // Subscribed before the click, so the Revive state is recorded even though the
            // character then settles in Stay.
            Round.Character.EventStateChanged += states.Add;
            Click(popup, "ReviveButton");
            Play.Until(() => NavigationController.CurrentPopup == null && Round.Scene.HudCanvas.gameObject.activeInHierarchy, "the HUD again");
            // The first revive costs 1 life at DeathCount 0, taking the boot's 3 lives to 2.
            Assert.Equal(2, (int)Play.Session.LivesNumber);
            Assert.Equal(1, Round.Scene.DeathCount);
            Assert.Equal(PlayerCharacterState.Stay, Round.Character.CharacterState);
            Assert.Contains(PlayerCharacterState.Revive, states);

            Round.Touch();
            Play.Until(() => Round.Character.CharacterState == PlayerCharacterState.Move, "moving again");
            // Both balls are immortal once the character moves again, and the next step onto a
            // Usual panel still works.
            Assert.True(Round.Character.JoggingBall.IsImmortal && Round.Character.MovingBall.IsImmortal);
            Round.StepOnto(PanelType.Usual);
        }

        [Fact]
        public void TheReviveIsStillOfferedWhenTheGameOverComesBackFromCharacterSelection()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();
            var popup = Die();
            // Leaving for character selection and coming back must show the same popup object,
            // with its revive button and dialog still open.
            Click(popup, "CharacterSelectionButton");
            Play.Until(() => Play.IsOpen(PopupType.CharacterSelection), "the character selection");
            Play.Frame();
            Click(NavigationController.CurrentPopup, "BackButton");
            Play.Until(() => Play.IsOpen(PopupType.InfinitGameOver), "the game over again");
            Play.Frame();

            Assert.True(Child(popup, "ReviveButton").activeInHierarchy && popup.ReviveDialog.IsOpen);
            Click(popup, "ReviveButton");
            Play.Until(() => NavigationController.CurrentPopup == null && Round.Character.CharacterState == PlayerCharacterState.Stay, "the revived character");
        }

        [Fact]
        public void TheReviveImmunityEndsWhenItsTimerRunsOutAfterTheNextStart()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();
            Click(Die(), "ReviveButton");
            Play.Until(() => Round.Character.CharacterState == PlayerCharacterState.Stay && NavigationController.CurrentPopup == null, "the revived character");
            // A second of standing does not use up the immunity, which still holds before the next
            // touch.
            Play.For(1f);
            Assert.True(Round.Character.JoggingBall.IsImmortal);

            Round.Touch();
            // Stepping onto a Dead panel while immune leaves the character moving 1.2 s later
            // instead of ending the round.
            Round.StepOnto(PanelType.Dead);
            Play.For(1.2f);
            Assert.Equal(PlayerCharacterState.Move, Round.Character.CharacterState);
            Play.Until(() => !Round.Character.JoggingBall.IsImmortal && !Round.Character.MovingBall.IsImmortal, "the end of the immunity", 8f);
        }

        [Fact]
        public void EachReviveCostsTwiceTheLastUpToNinetyNineLives()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Play.Session.LivesNumber = 10;
            Round.PastTutorial();
            Round.Start();
            // With DeathCount 3 the revive costs 2^3 = 8, so 10 lives fall to 2 and the count
            // rises to 4, making the next cost 2^4 = 16.
            Round.Scene.DeathCount = 3;

            Click(Die(), "ReviveButton");
            Assert.Equal(2, (int)Play.Session.LivesNumber);
            Assert.Equal(4, Round.Scene.DeathCount);
            Assert.Equal(16, Round.Scene.RevivingNumberLives);
            Round.Scene.DeathCount = 7;
            // At DeathCount 7 the doubled cost would be 2^7 = 128, so it is capped at 99.
            Assert.Equal(99, Round.Scene.RevivingNumberLives);
        }

        [Fact]
        public void NoReviveIsOfferedOnTheTutorialBlockAndTooFewLivesOpenTheShop()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.Start();
            // Quick steps on to the tutorial's Dead panel 7, while the tutorial block is still the newest one.
            var popup = Die(() =>
            {
                // Lands panels 1 to 7 one by one, closing the one-step tutorial after panel 2 and
                // the double-step tutorial after the loop.
                for (int n = 1; n <= 7; n++)
                {
                    Round.Land(Round.Path.GetActivePanelByNumber(n));
                    if (n == 2)
                    {
                        Round.CloseStepTutorial("OnceStep", 1);
                    }
                }
                Round.CloseStepTutorial("DoubleStep", 2);
            });
            Assert.True(Round.Scene.IsTutorialActive);
            Assert.False(Child(popup, "ReviveButton").activeInHierarchy);

            // With the tutorial marked complete and no lives, the next death offers a revive that
            // cannot be paid.
            Play.Data.IsTapOrTwoTutorialComplited = true;
            Play.Session.LivesNumber = 0;
            Click(popup, "ReplayButton");
            Round.Start();
            popup = Die();
            Click(popup, "ReviveButton");
            Play.For(0.5f);
            // Instead of reviving, the shop opens inside the popup, DeathCount stays 0 and the
            // game-over popup stays current.
            Assert.True(popup.GetComponentInChildren<UIShop>().IsOpened);
            Assert.Equal(0, Round.Scene.DeathCount);
            Assert.Same(popup, NavigationController.CurrentPopup);
        }

        [Fact]
        public void ANewBestIsSavedAndDiscardAndReplayEndTheRoundReplayLoadingTheInfiniteGameAgain()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();
            Round.StepOnto(PanelType.Usual);
            var scene = Round.Scene;
            var popup = Die();
            // A new best is saved (SocialTests shows it reported to the leaderboard).
            Assert.True(scene.CurrentScore > 0);
            // With no earlier best, this round's score becomes the saved best.
            Assert.Equal(scene.CurrentScore, (int)Play.Session.InfiniteLevelBestScore);

            // Cancel closes the revive dialog but leaves the popup open; Replay then loads a new
            // InfinitGameSceneHandler.
            Click(popup, "CancelButton");
            Assert.False(popup.ReviveDialog.IsOpen);
            Click(popup, "ReplayButton");
            Play.Until(() => Round.Scene != null && Round.Scene != scene && Round.Scene.PlayerCharacterHandler != null, "the infinite game again");
            Assert.IsType<InfinitGameSceneHandler>(Round.Scene);
            // No revive was bought, so the boot's 3 lives remain, and the new round starts with
            // DeathCount 0.
            Assert.Equal(3, (int)Play.Session.LivesNumber);

            Round.Start();
            Assert.Equal(0, Round.Scene.DeathCount);
        }

        [Fact]
        public void TheTenthReviveOpensTheRevivesAchievementAndItsCharacter()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // Nine revives so far; this revive makes ten, which opens the achievement and the
            // heart_eater_character.
            Play.Data.MadedReviveCount = 9;
            Round.PastTutorial();
            Round.Start();
            Click(Die(), "ReviveButton");

            Assert.Equal(10, (int)Play.Data.MadedReviveCount);
            Assert.Contains(Play.Session.OpenedAchievements, id => id == "heart_eater_character");
            Assert.Contains(Play.Session.OpenedCharactersIDsList, id => id == "heart_eater_character");
        }

        /// <summary>Lands on a Dead panel (or as told) and waits for the game-over popup.</summary>
        internal static InfinitGameOverPopup Die(System.Action landing = null)
        {
            (landing ?? (() => Round.StepOnto(PanelType.Dead)))();
            // After the popup opens, one more frame passes before it is cast and returned; the
            // cast throws if another popup is current.
            Play.Until(() => Play.IsOpen(PopupType.InfinitGameOver), "the game over");
            Play.Frame();
            return (InfinitGameOverPopup)NavigationController.CurrentPopup;
        }

        private static GameObject Child(Component root, string name)
        {
            // Matches any descendant by name, inactive ones included, so a hidden button can still
            // be checked with activeInHierarchy.
            return root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        }

        private static CLabel Label(Component root, string name)
        {
            return Child(root, name).GetComponent<CLabel>();
        }

        private static void Click(Component root, string name)
        {
            // Invokes the button's handlers directly, which does not check interactable, then
            // advances one frame.
            Child(root, name).GetComponent<Button>().onClick.Invoke();
            Play.Frame();
        }
    }
}
