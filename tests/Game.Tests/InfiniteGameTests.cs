/*
 * Plays rounds of the infinite game through the shared Play and Round helpers and checks scoring,
 * step control, the tutorial block, panel effects, character abilities, background pooling, timers
 * and level-block construction. Each test first asks Isolated.Enter and returns at once when it
 * reports true, then boots with Play.Boot. Tests that need a normal round call Round.PastTutorial
 * before Round.Start, because several assertions hold only off the tutorial block. Round.Step and
 * Round.StepOnto return the PanelCharacterHandler landed on. Play.Frame, Play.For and Play.Until
 * advance the game until time passes or a condition holds.
 */
using System.Linq;
using System.Reflection;
using Assets.Game.Scripts.Services;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using Assert = Xunit.Assert;

    public class InfiniteGameTests
    {
        [Fact]
        public void ARoundScoresTheFurthestPanelFromTheStartAndStreamsThePath()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            var hud = (InfinitGameHUDCanvas)Round.Scene.HudCanvas;
            // The hint is looked up under the ControlTutorial whose ControlType matches the saved
            // control type, with inactive children included, so it is found before it is shown.
            var prestart = hud.GetComponentsInChildren<ControlTutorial>(true).First(t => t.ControlType == Play.Data.ControlType)
                .GetComponentsInChildren<Transform>(true).First(t => t.name == "Prestart");
            // The Prestart checks hold only for a normal block, so PastTutorial must have moved
            // the path off the tutorial difficulty.
            Assert.NotEqual((int)LevelDificultType.Tutorial, Round.Path.CurrentLevelBlock.LevelDifficult);
            // One frame runs before the hint's activeInHierarchy is checked.
            Play.Frame();
            Assert.True(prestart.gameObject.activeInHierarchy);

            Round.Start();
            Assert.False(prestart.gameObject.activeSelf);
            // Number of the panel the character stands on when the round starts; the score and the
            // streaming checks are measured from it.
            int start = Round.From.PanelInfo.Number;
            var landed = Round.StepOnto(PanelType.Usual);
            // Path length after the first landing; the six landings after it must have added
            // panels to the path.
            int before = Round.Path.PathPanels.Count;
            for (int i = 0; i < 6; i++)
            {
                landed = Round.StepOnto(PanelType.Usual);
            }

            // Seven landings were made in all. The score counts panels beyond the start, less one:
            // a start on 0 and a last landing on panel 12 must give 11, and the HUD label must
            // show the same number.
            Assert.Equal(landed.PanelInfo.Number - start - 1, Round.Scene.CurrentScore);
            Assert.Equal(Round.Scene.CurrentScore.ToString(), hud.StepsCountLabel.Text);
            Assert.Equal(7, (int)Play.Data.MadedStepsCount);
            Assert.True(Round.Path.PathPanels.Count > before);
            // The start panel, now far behind, must no longer be among the active panels, so
            // panels are released as the path moves on.
            Assert.Null(Round.Path.GetActivePanelByNumber(start));
        }

        [Fact]
        public void ClearedPanelPointersLeaveTheHud()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var hud = Round.Scene.HudCanvas;

            // A pointer is added and all are cleared before any frame runs, so the check covers
            // pointers removed in the same frame they were made.
            hud.AddPanelPointer();
            hud.ClearAllPointers();
            Play.Frame();

            // Inactive children are searched too, so a pointer that is only hidden would still
            // fail; pointers are matched by name prefix.
            Assert.DoesNotContain(hud.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("PanelPointer"));
        }

        [Fact]
        public void TapsChooseTheStepLengthUpToTheLimit()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();
            var step = Round.Character.MovementHandler.StepController;

            // With the default control type each tap adds one to StepMultiplier: two taps give 2.
            Round.Touch();
            Round.Touch();
            Assert.Equal(2, step.StepMultiplier);
            for (int i = 0; i < 4; i++)
            {
                Round.Touch();
            }
            // Four more taps bring the count to 6, the value asserted here.
            Assert.Equal(6, step.StepMultiplier);
            int from = Round.From.PanelInfo.Number;
            // The step made after these taps lands four panels ahead of the current one: from
            // panel 10 it must reach 14.
            Assert.Equal(from + 4, Round.Step(0).PanelInfo.Number);
        }

        [Fact]
        public void StepButtonsChooseOneOrTwoInTheButtonMode()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // The control type is changed before PastTutorial and Start, so the round starts with
            // the button variation already set.
            Play.Data.ControlType = PlayerCharacterStepController.StepVariation.TapOrTwoByButtons;
            Round.PastTutorial();
            Round.Start();
            var step = Round.Character.MovementHandler.StepController;

            Round.Touch();
            // In this mode a tap alone leaves StepMultiplier at 0; only the step buttons set it,
            // to 1 and then 2.
            Assert.Equal(0, step.StepMultiplier);
            StepButton("OnceStepButton").onClick.Invoke();
            Assert.Equal(1, step.StepMultiplier);
            StepButton("DoubleStepButton").onClick.Invoke();
            Assert.Equal(2, step.StepMultiplier);
        }

        [Fact]
        public void ANewPlayerPassesTheTutorialBlockWithItsStepTutorials()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // Without PastTutorial a fresh boot opens on the tutorial block.
            Assert.Equal((int)LevelDificultType.Tutorial, Round.Path.CurrentLevelBlock.LevelDifficult);

            Round.Start();
            // The flag starts false and is checked again only after the whole tutorial block is
            // walked.
            Assert.False(Play.Data.IsTapOrTwoTutorialComplited);
            // Taps are locked: one panel a step, until the step tutorials allow one tap, then two.
            Round.Step(1);
            Assert.Equal(2, Round.Step(1).PanelInfo.Number);
            // Before OnceStep is closed Step(1) moves one panel (to 1, then 2); after it, Step(1)
            // goes from 2 to 4 and then 6.
            Round.CloseStepTutorial("OnceStep", 1);
            Assert.Equal(4, Round.Step(1).PanelInfo.Number);
            Assert.Equal(6, Round.Step(1).PanelInfo.Number);
            Round.CloseStepTutorial("DoubleStep", 2);
            // Closing DoubleStep keeps the two-panel step: 6 to 8, then 10.
            Assert.Equal(8, Round.Step(1).PanelInfo.Number);

            Assert.Equal(10, Round.Step(1).PanelInfo.Number);
            Round.CloseStepTutorial("StepOnHeart", 1);
            // After StepOnHeart the step with index 0 lands on panel 11, one past 10.
            Assert.Equal(11, Round.Step(0).PanelInfo.Number);
            Round.Step(0);
            Round.Step(0);
            Round.CloseStepTutorial("GatherHeart", 1);
            // Steps one panel at a time until the current block is no longer the tutorial one;
            // only then must the flag be true.
            while (Round.Path.CurrentLevelBlock.LevelDifficult == (int)LevelDificultType.Tutorial)
            {
                Round.Step(0);
            }
            Assert.True(Play.Data.IsTapOrTwoTutorialComplited);
        }

        [Fact]
        public void RotateTurnsTheCameraAndRevertFlipsTheDirection()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();
            var character = Round.Character;

            Round.StepOnto(PanelType.Rotate);
            // The rotate landing is counted at once, while the camera's turn is animated and has
            // to be waited for.
            Assert.Equal(1, (int)Play.Data.MadedRotateCount);
            // DeltaAngle compares angles across the 0/360 wrap, so the camera's z angle must end
            // within 5 degrees of 90.
            Play.Until(() => Mathf.Abs(Mathf.DeltaAngle(Round.Scene.CameraMovementController.Camera.transform.localEulerAngles.z, 90f)) < 5f, "the camera turned");

            Round.StepOnto(PanelType.Revert);
            // Waits until the character moves in the Revert direction; by then the revert count
            // must be 1.
            Play.Until(() => character.MovementHandler.Direction == Movement.DirectionType.Revert && character.CharacterState == PlayerCharacterState.Move, "the reverted step");
            Assert.Equal(1, (int)Play.Data.MadedReverceCount);
            int from = Round.From.PanelInfo.Number;
            // Once reverted, the next step goes backwards: from panel 20 it lands on 19.
            Assert.Equal(from - 1, Round.Step(0).PanelInfo.Number);
        }

        [Fact]
        public void ImmortalityMakesTheBallImmortal()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();

            Round.StepOnto(PanelType.Immortality);
            // The immortal flag is read on JoggingBall and can be set some frames after the
            // landing, hence the wait.
            Play.Until(() => Round.Character.JoggingBall.IsImmortal, "an immortal ball");
        }

        [Fact]
        public void HeartGrowerGrowsAHeartPanelAfterMoreThanFortySwaps()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            UseCharacter("heart_grower_character");
            Round.Start();

            PanelCharacterHandler landed = null;
            // One swap a landing: the 41st landing is the first after more than 40 swaps.
            for (int i = 0; i < 40; i++)
            {
                landed = Round.StepOnto(PanelType.Usual);
                // Each of the first forty landings must still find a Usual panel.
                Assert.Equal(PanelType.Usual, landed.PanelType);
            }
            landed = Round.StepOnto(PanelType.Usual);
            Assert.Equal(PanelType.Heart, landed.PanelType);
        }

        [Fact]
        public void TheHeartEaterTakesAHeartAtOnceAndAnOctopusTakesTheLevelsHeartsBack()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            UseCharacter("heart_eater_character");
            Round.Start();
            // Lives before any heart is taken, compared with the count after each landing.
            int lives = Play.Session.LivesNumber;

            Round.StepOnto(PanelType.Heart);
            Assert.Equal(1, (int)Round.Character.HeartsStorage.GatheredOnLevel);
            // One heart raises both the level's gathered count and the session lives at once.
            Assert.Equal(lives + 1, (int)Play.Session.LivesNumber);

            Round.StepOnto(PanelType.Octopus);
            Assert.Equal(0, (int)Round.Character.HeartsStorage.GatheredOnLevel);
            // The Octopus landing takes back every heart gathered on this level, here one, so the
            // lives return to the starting count.
            Assert.Equal(lives, (int)Play.Session.LivesNumber);
        }

        [Fact]
        public void AntiTurnsIgnoresRotatePanels()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            UseCharacter("anti_turns_character");
            Round.Start();

            Round.StepOnto(PanelType.Rotate);
            // Half a second of play gives a camera turn time to show if one had been started.
            Play.For(0.5f);

            Assert.Equal(0, (int)Play.Data.MadedRotateCount);
            // The camera's z angle stays within 1 degree of 0.
            Assert.True(Mathf.Abs(Mathf.DeltaAngle(Round.Scene.CameraMovementController.Camera.transform.localEulerAngles.z, 0f)) < 1f);
        }

        [Fact]
        public void ArmorBrothersSurviveTheFirstDeadPanel()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            UseCharacter("armor_brothers_character");
            Round.Start();
            var armored = Round.Character.MovingBall;

            // The armored ball lands on the Dead panel (the balls take turns), past the first step that the camera
            // does not follow.
            Round.StepOnto(PanelType.Usual);
            int dead;
            // Keeps landing on Usual panels until a Dead panel is within reach and the armored
            // ball is the one moving; ReachIndex returns -1 while no Dead panel is in reach.
            for (int n = 0; (dead = ReachIndex(PanelType.Dead)) < 0 || Round.Character.MovingBall != armored; n++)
            {
                // Ends the search with a failure after 40 extra landings rather than looping
                // forever.
                Assert.True(n < 40);
                Round.StepOnto(PanelType.Usual);
            }
            Round.Step(dead);
            Play.For(1.2f);
            // 1.2 s after the Dead landing the character is still moving, so the first Dead panel
            // did not end the round.
            Assert.Equal(PlayerCharacterState.Move, Round.Character.CharacterState);

            Round.StepOnto(PanelType.Dead);
            // A second Dead panel does end it, with the infinite game-over popup.
            Play.Until(() => Play.IsOpen(EvdeNex.NavigationController.Popup.PopupType.InfinitGameOver), "the game over");
        }

        [Fact]
        public void TheShamansButtonMakesThemSurviveADeadPanel()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            UseCharacter("shaman_character");
            Round.Start();
            var shamanButton = Object.FindObjectOfType<ShamanButton>();
            // The button is found scene-wide and must be active for the shaman character.
            Assert.True(shamanButton.gameObject.activeInHierarchy);

            shamanButton.GetComponent<Button>().onClick.Invoke();
            Round.StepOnto(PanelType.Dead);
            Play.For(1.2f);
            // The button was pressed before the Dead landing, and the character is still moving
            // 1.2 s after it.
            Assert.Equal(PlayerCharacterState.Move, Round.Character.CharacterState);
        }

        [Fact]
        public void HidingTheShamansButtonMidCountdownEndsTheirImmortality()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            UseCharacter("shaman_character");
            Round.Start();
            var character = Round.Character;
            Object.FindObjectOfType<ShamanButton>().GetComponent<Button>().onClick.Invoke();
            // After the press NeedEffect, called here with two nulls and the character, returns
            // false.
            Assert.False(character.hero.NeedEffect(null, null, character));

            // ShamansHero.Hide is called statically mid-countdown; it must make NeedEffect true
            // again and put the moving ball back to the Usual ball type.
            ShamansHero.Hide();
            Assert.True(character.hero.NeedEffect(null, null, character));
            Assert.Equal(BallType.Usual, character.MovingBall.Body.ActiveBallType.Type);
        }

        [Fact]
        public void AStepMadeAgainDuringItsPushOffIsIgnored()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();
            var step = Round.Character.MovementHandler.StepController;
            // The first two steps start at once; the third waits for its push-off.
            Round.StepOnto(PanelType.Usual);
            Round.StepOnto(PanelType.Usual);
            var ball = Round.Character.MovingBall;
            // Velocity before the repeated step; only its change is measured.
            var before = ball.rigidbody2D.velocity;

            // Made is called directly with the current direction, repeating the step that is still
            // waiting for its push-off.
            step.Made(step.StepDirection);
            Play.For(0.3f);
            // Over 0.3 s the velocity changes by one ImpulseForce, to three decimal places, so the
            // repeated call added no second impulse.
            Assert.Equal(step.ImpulseForce, (ball.rigidbody2D.velocity - before).magnitude, 3);
        }

        [Fact]
        public void DeInitDropsAStepWaitingForItsPushOff()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            Round.Start();
            Round.StepOnto(PanelType.Usual);
            Round.StepOnto(PanelType.Usual);

            // Play.Output collects what is written while the action runs, so a
            // NullReferenceException logged by the pending push-off after DeInit would appear in
            // the text.
            var output = Play.Output(() =>
            {
                Round.Character.DeInit();
                Play.For(0.3f);
            });
            Assert.DoesNotContain("NullReferenceException", output);
        }

        [Fact]
        public void APanelLeftByItsLastInfluenceAreaGoesBackToItsSimpleMode()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.Start();
            // The panel three ahead of the current one.
            var panel = Round.Path.GetActivePanelByNumber(Round.From.PanelInfo.Number + 3);
            var areas = new[] { Round.Character.MovingBall, Round.Character.JoggingBall }
                .Select(b => b.GetComponentsInChildren<Collider2D>(true).First(c => c.tag == PanelCharacterHandler.InfluenceAreaTag)).ToArray();
            // Calls TouchArea's non-public trigger handlers by reflection on the panel's active
            // character body, so chosen colliders enter and leave without physics.
            System.Action<string, Collider2D> send = (message, area) => typeof(TouchArea).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(panel.Body.ActiveCharacterBody.TouchArea, new object[] { area });

            send("OnTriggerEnter2D", areas[0]);
            send("OnTriggerEnter2D", areas[1]);
            send("OnTriggerExit2D", areas[1]);
            // Two areas entered and one left, so the panel body is still not kinematic.
            Assert.False(panel.Body.rigidbody2D.isKinematic);
            send("OnTriggerExit2D", areas[0]);
            // Only after the last area leaves does the body turn kinematic again.
            Assert.True(panel.Body.rigidbody2D.isKinematic);
        }

        [Fact]
        public void TheNoneHeartStateHidesTheHeart()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // Waits for the path to have active panels before taking the first.
            Play.Until(() => Round.Path.ActivePanels.Count > 0, "the panels");
            var panel = Round.Path.ActivePanels[0];
            // The heart is put into Growing first, so None is a change from a visible state.
            panel.heart.ChangeState(HeartMonobehaviour.AnimationType.Growing);

            panel.heart.ChangeState(HeartMonobehaviour.AnimationType.None);
            // The heart's own object must be inactive; it is found with inactive children
            // included.
            Assert.False(panel.GetComponentInChildren<HeartMonobehaviour>(true).gameObject.activeSelf);
        }

        [Fact]
        public void ASecondBackgroundInitLeavesOneEmitterLoop()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var emitter = Object.FindObjectOfType<BackgroundEmitter>();
            // Waits until more than one active piece sits under the emitter, so the first loop is
            // running.
            Play.Until(() => emitter.GetComponentsInChildren<BackgroundPiece>().Length > 1, "the background filled");
            emitter.Init(BackgroundController.CurrentBackgroundInfo.Type);
            // Init runs twice in a row with the current background type; only one emitting loop
            // may remain.
            emitter.Init(BackgroundController.CurrentBackgroundInfo.Type);
            // The end is measured in game time, as the emitter's loop runs on it.
            float end = Time.time + 1.5f;
            Play.Until(() => Time.time >= end, "1.5 s of game time");
            // One loop: a piece at once and one a second later. The deleter runs in that same frame and may put the
            // new piece straight back (its Start has not yet run), so a piece that has left the pool's origin counts.
            Assert.Equal(2, emitter.GetComponentsInChildren<BackgroundPiece>(true).Count(piece => piece.transform.position != Vector3.zero));
        }

        [Fact]
        public void ABackgroundPieceGoesBackToThePoolAtItsSampleScale()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var emitter = Object.FindObjectOfType<BackgroundEmitter>();
            Play.Until(() => emitter.GetComponentsInChildren<BackgroundPiece>().Length > 1, "the background filled");
            // Captures the active pieces now; the later checks follow these same objects.
            var emitted = emitter.GetComponentsInChildren<BackgroundPiece>();
            // Waits up to 30 s for one of them to be deactivated, that is, returned to the pool.
            Play.Until(() => emitted.Any(p => !p.gameObject.activeSelf), "a piece back in the pool", 30f);
            // Every returned piece must have a local scale of one.
            Assert.All(emitted.Where(p => !p.gameObject.activeSelf), p => Assert.Equal(Vector3.one, p.transform.localScale));
        }

        [Fact]
        public void TheRecordStarStaysUntilTheRecordIsBeatenThenHidesOnce()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            Round.PastTutorial();
            // The best score's panel counts from the start panel 0: panel best + 1; it is Usual, and so is the one before.
            int best = Enumerable.Range(8, 3).First(n => Round.Path.PathPanels[n].Type == PanelType.Usual && Round.Path.PathPanels[n + 1].Type == PanelType.Usual);
            // The best score is set before Round.Start, so the star is placed for this round.
            Play.Session.InfiniteLevelBestScore = best;
            Round.Start();

            while (Round.From.PanelInfo.Number < best)
            {
                // Each step goes to the nearest of the next four panels that is Usual and before
                // best, or to best itself, so best is reached without stepping past it.
                int next = Enumerable.Range(1, 4).Select(i => Round.From.PanelInfo.Number + i)
                    .First(n => n == best || Round.Path.PathPanels[n].Type == PanelType.Usual && n < best);
                // Step takes the gap minus one: from 5 to 7 is Step(1).
                Round.Step(next - Round.From.PanelInfo.Number - 1);
            }
            var star = Round.Path.GetActivePanelByNumber(best + 1).Body.RecordStar;
            // Standing on best, the star on panel best + 1 is still lit.
            Assert.True(star.IsActivated);

            // Stepping from best onto best + 1 beats the record and turns the star off.
            Round.Step(0);
            Assert.False(star.IsActivated);
            // Its hide effect plays once (here it has ended), not again at each later step.
            var effect = star.GetComponentInChildren<ParticleSystem>(true).gameObject;
            // The hide effect's object is active once; the test turns it off to see whether later
            // steps turn it on again.
            Assert.True(effect.activeSelf);
            effect.SetActive(false);
            Round.StepOnto(PanelType.Usual);
            Round.StepOnto(PanelType.Usual);
            Assert.False(effect.activeSelf);
        }

        [Fact]
        public void ARoundOpenedByTheSecondNormalBlockWalksOnFromItsStart()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            // The opening block is a normal one at random; normal_block_2 is the one with Immortality at panel 5.
            for (int i = 0; i < 40 && Round.Path.PathPanels[5].Type != PanelType.Immortality; i++)
            {
                Round.PastTutorial();
            }
            Round.Start();

            for (int n = 1; n <= 5; n++)
            {
                // From the block's start each Step(0) must land on panels 1 to 5 in turn.
                Assert.Equal(n, Round.Step(0).PanelInfo.Number);
            }
        }

        [Fact]
        public void AnUnscaledTimerPausedForAFrameStillElapses()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var timer = new CzTimer();
            var elapsed = 0;
            timer.EventTimerElapsed += () => elapsed++;
            // A 0.2 s unscaled timer, paused at once and resumed after one frame.
            timer.StartUnscaled(0.2f, null);
            timer.TriggerPauseState();
            Play.Frame();
            timer.TriggerPauseState();
            Play.For(0.5f);
            // Half a second later it has fired exactly once.
            Assert.Equal(1, elapsed);
        }

        [Fact]
        public void AnOrientationChangeOverAnEmptyRangeEnds()
        {
            if (Isolated.Enter()) return;
            Play.Boot();

            // A range whose start equals its end; the call must return, and the active range 2 to
            // 2 is empty.
            Round.Path.ChangePanelsOrientation(2, 2, false, false);
            Assert.Empty(Round.Path.GetActivePanelsRange(2, 2, false));
        }

        [Fact]
        public void ACopiedBlockKeepsItsRespawnOffset()
        {
            if (Isolated.Enter()) return;
            var block = new LevelBlock { RespawnPointDiff = new Vector2(0.5f, 4f) };

            // The copy constructor must carry RespawnPointDiff over.
            Assert.Equal(block.RespawnPointDiff, new LevelBlock(block).RespawnPointDiff);
        }

        [Fact]
        public void NeighboursStateReachesTheRectsAboveAndBelow()
        {
            if (Isolated.Enter()) return;
            // Three rects, each on its own new GameObject and initialised as 1 by 1.
            var rects = Enumerable.Range(0, 3).Select(i => new GameObject().AddComponent<LevelBlockRect>()).ToList();
            rects.ForEach(rect => rect.Init(1f, 1f));
            rects[1].SetNeighborRect(rects[0], LevelBlockRectSide.SideType.Above);
            rects[1].SetNeighborRect(rects[2], LevelBlockRectSide.SideType.Below);

            // Setting the middle rect's neighbours active must reach both the rect above and the
            // rect below.
            rects[1].SetNeighborsState(true);
            Assert.True(rects[0].IsActive && rects[2].IsActive);
        }

        [Fact]
        public void RebuiltGridPanelsReplaceTheOldRects()
        {
            if (Isolated.Enter()) return;
            Play.Boot();
            var grid = new GameObject().AddComponent<LevelBlockGrid>();
            // The grid is built in code, so its private _levelBlockRectPrefab is filled by
            // reflection with a bare rect.
            typeof(LevelBlockGrid).GetField("_levelBlockRectPrefab", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(grid, new GameObject().AddComponent<LevelBlockRect>());
            // The grid works on a copy of the path's current block.
            grid.Init(new LevelBlock(Round.Path.CurrentLevelBlock));

            grid.ConstructPanelsByInfosList();
            grid.ConstructPanelsByInfosList();
            // After two rebuilds the active rects under the grid must be exactly as many as
            // RectsList holds, so the first build's rects were removed.
            Assert.Equal(grid.RectsList.Count, grid.GetComponentsInChildren<LevelBlockRect>().Length);
        }

        /// <summary>Taps needed to reach a panel of the type ahead, or -1.</summary>
        private static int ReachIndex(PanelType type)
        {
            var step = Round.Character.MovementHandler.StepController;
            // Looks at the panels 1 to MaxDistanceMultiplier ahead; panels not active come back
            // null and are skipped. The 0-based index is the tap index Round.Step takes: a Dead
            // panel two ahead gives 1.
            return Enumerable.Range(1, step.MaxDistanceMultiplier).Select(i => Round.Path.GetActivePanelByNumber(Round.From.PanelInfo.Number + i))
                .ToList().FindIndex(p => p != null && p.PanelType == type);
        }

        /// <summary>The profile's current character (opened) for a round past the tutorial.</summary>
        private static void UseCharacter(string id)
        {
            // The id is added to the opened list before it is made current, and the round is moved
            // past the tutorial last.
            Play.Session.OpenedCharactersIDsList.Add(id);
            Play.Session.CurrentCharacterId = id;
            Round.PastTutorial();
        }

        private static Button StepButton(string name)
        {
            // Searches the HUD canvas with inactive children included; First throws if no button
            // has the name.
            return Round.Scene.HudCanvas.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == name);
        }
    }
}
