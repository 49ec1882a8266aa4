using System;
using System.Linq;
using System.Reflection;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI.PopUps;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using EvdeNex.NavigationController.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// Plays a round of the current game scene (InfinitGame or TimeGame) as a player would, standing in for the
    /// physics engine at each landing: <see cref="Start"/> from the main menu (when open) to moving, then
    /// <see cref="Step"/> of N taps landed on the intended panel.
    /// </summary>
    public static class Round
    {
        private static PanelCharacterHandler _repulsionPanel;
        private static PanelCharacterHandler _startPanel;

        public static GameSceneHandler Scene
        {
            get { return UnityEngine.Object.FindObjectOfType<GameSceneHandler>(); }
        }

        public static PlayerCharacterHandler Character
        {
            get { return Scene.PlayerCharacterHandler; }
        }

        public static LevelPathHandler Path
        {
            get { return Scene.GameFieldHandler.LevelPathHandler; }
        }

        /// <summary>
        /// The main menu's play button (when the menu is open), the respawned character's landing on the panel
        /// below it, then a touch; returns once the character moves.
        /// </summary>
        public static void Start()
        {
            if (Play.IsOpen(PopupType.MainMenu))
            {
                var menu = (MainMenuPopUp)NavigationController.CurrentPopup;
                menu.GetComponentsInChildren<Button>(true).First(b => b.gameObject.name == "PlayButton").onClick.Invoke();
            }
            Play.Until(() => Scene != null && Scene.PlayerCharacterHandler != null && Path.ActivePanels.Count > 0
                && Scene.HudCanvas.gameObject.activeInHierarchy && NavigationController.CurrentPopup == null, "the HUD");
            var character = Character;
            _repulsionPanel = null;
            character.MovementHandler.StepController.EventWillMade += (panel, isNewDirection) => _repulsionPanel = panel;
            if (character.CharacterState == PlayerCharacterState.Respawn)
            {
                Vector3 ball = character.MovingBall.transform.position;
                _startPanel = Path.ActivePanels.OrderBy(p => (p.transform.position - ball).sqrMagnitude).First();
                Collide(character.MovingBall, _startPanel);
            }
            Touch();
            Play.Until(() => GameSceneHandler.IsLevelMovingStarted && Character.MovementHandler.IsStarted, "the character to move");
        }

        /// <summary>
        /// Marks the tutorial of the current control type done and loads the infinite game again with its HUD
        /// shown, as the game-over replay does, so that the round starts on a normal block.
        /// </summary>
        public static void PastTutorial()
        {
            var data = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>();
            data.IsTapOrTwoTutorialComplited = data.IsButtonsTutorialComplited = true;
            var old = Scene;
            NavigationController.LoadScene(SceneType.InfinitGame);
            Play.Until(() => Scene != null && Scene != old && Scene.PlayerCharacterHandler != null, "the infinite game again");
            Scene.HudCanvas.gameObject.SetActive(true);
        }

        /// <summary>
        /// Taps N times during the step (0: one panel), passes the target's aligning point and lands there, the
        /// intended panel: repulsion panel + direction * (1 + StepMultiplier, up to the limit).
        /// </summary>
        public static PanelCharacterHandler Step(int taps)
        {
            var step = Character.MovementHandler.StepController;
            for (int i = 0; i < taps; i++)
            {
                Touch();
            }
            int length = 1 + Math.Min(step.StepMultiplier, step.MaxDistanceMultiplier - 1);
            int number = From.PanelInfo.Number + (int)step.StepDirection * length;
            Play.Until(() => Path.GetActivePanelByNumber(number) != null, "panel " + number);
            // The flight: the camera follows for up to 2 s, until the panels the next step looks at are in range.
            int ahead = number + (int)step.StepDirection * step.MaxDistanceMultiplier;
            for (int i = 0; i < 120 && Path.GetActivePanelByNumber(ahead) == null; i++)
            {
                Play.Frame();
            }
            var target = Path.GetActivePanelByNumber(number);
            Land(target);
            return target;
        }

        /// <summary>
        /// Steps over Usual panels (the furthest in reach) until a panel of the type is in reach, then lands on it. The
        /// camera does not follow the first step: that one goes only to a panel whose own reach is already in range.
        /// </summary>
        public static PanelCharacterHandler StepOnto(PanelType type)
        {
            var step = Character.MovementHandler.StepController;
            for (int n = 0; n < 100; n++)
            {
                int from = From.PanelInfo.Number, direction = (int)step.StepDirection, max = step.MaxDistanceMultiplier;
                var reach = Enumerable.Range(1, max).Select(i => Path.GetActivePanelByNumber(from + direction * i)).ToList();
                Predicate<PanelCharacterHandler> followed = p => _repulsionPanel != null
                    || Path.GetActivePanelByNumber(p.PanelInfo.Number + direction * max) != null;
                int found = reach.FindIndex(p => p != null && p.PanelType == type);
                int near = reach.FindIndex(p => p != null && p.PanelType == PanelType.Usual);
                if (found >= 0 && (followed(reach[found]) || near < 0 || near >= found))
                {
                    return Step(found);
                }
                int far = reach.FindLastIndex(p => p != null && p.PanelType == PanelType.Usual && followed(p));
                Step(far >= 0 ? far : near);
            }
            throw new TimeoutException("No " + type + " panel in 100 steps");
        }

        /// <summary>The panel the next step starts from.</summary>
        public static PanelCharacterHandler From
        {
            get { return _repulsionPanel ?? _startPanel; }
        }

        /// <summary>
        /// The moving ball enters the panel's aligning point and hits its body, frame after frame until the step
        /// ends there (the impulse follows the step's start by about 0.1 s).
        /// </summary>
        public static void Land(PanelCharacterHandler panel)
        {
            var step = Character.MovementHandler.StepController;
            bool made = false;
            Action<PanelCharacterHandler, PanelCharacterHandler> onMade = (collided, repulsion) => made = true;
            step.EventWasMade += onMade;
            try
            {
                var ball = Character.MovingBall;
                Send(ball, "OnTriggerEnter2D", panel.Body.AligningPoint.collider2D);
                Play.Until(() =>
                {
                    Collide(ball, panel);
                    return made;
                }, "the landing on panel " + panel.PanelInfo.Number);
            }
            finally
            {
                step.EventWasMade -= onMade;
            }
        }

        /// <summary>Waits for the step tutorial (time frozen, its hint shown), then lifts the finger as often as it asks.</summary>
        public static void CloseStepTutorial(string hint, int releases)
        {
            Play.Until(() => Time.timeScale == 0f && Scene.HudCanvas.GetComponentsInChildren<Transform>().Any(t => t.name == hint), hint);
            // The tutorial listens 0.8 s after its hint shows, by a DelaysManager plan; one made after it runs after it.
            bool listening = false;
            DelaysManager.Instance.ScheduleAction(() => listening = true, 0.8f);
            Play.Until(() => listening, "the " + hint + " tutorial to listen");
            for (int i = 0; i < releases; i++)
            {
                Input.SetTouch(new Vector2(100f, 100f), TouchPhase.Ended);
                Play.Frame();
            }
            Xunit.Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>A touch for the next frame, then that frame.</summary>
        public static void Touch()
        {
            Input.SetTouch(new Vector2(100f, 100f));
            Play.Frame();
        }

        private static void Collide(CharacterBall ball, PanelCharacterHandler panel)
        {
            Send(ball, "OnCollisionEnter2D", new Collision2D { gameObject = panel.Body.gameObject });
        }

        private static void Send(CharacterBall ball, string message, object argument)
        {
            typeof(CharacterBall).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(ball, new[] { argument });
        }
    }
}
