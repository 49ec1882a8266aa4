/*
 * Base for the step tutorials. ViewTutorial stores the ControlTutorial and the completion
 * callback, shows the tutorial at once and enables its input 0.8 seconds later. The first
 * qualifying input then shows the inscription, hides the tutorial and runs the callback.
 * Subclasses supply ShowTutorial and HideTutorial and may change how input is counted.
 */
using System;

namespace Assets.Game.Scripts.UI.HUD.InfinitLevel.Tutorial
{
    public abstract class TutorialUIController
    {
        private readonly string _inscriptionText;

        private Action _touchedCallback;

        protected readonly InputHandlerBase InputHandler;
        protected ControlTutorial ControlTutorial;
        protected readonly Action<string> ViewInscription;

        protected abstract void ShowTutorial();
        protected abstract void HideTutorial();

        protected TutorialUIController(string inscriptionText, Action<string> viewInscription, InputHandlerBase inputHandler)
        {
            _inscriptionText = inscriptionText;
            ViewInscription = viewInscription;
            InputHandler = inputHandler;

        }

        public void ViewTutorial(PlayerCharacterStepController.StepVariation controlType, ControlTutorial controlTutorial, Action touchedCallback)
        {
            ControlTutorial = controlTutorial;
            _touchedCallback = touchedCallback;

            // Input does not count until 0.8 s after the tutorial appears. ShowTutorial runs
            // before this delay and reads ControlTutorial, so that field must already be set.
            DelaysManager.Instance.ScheduleAction(() =>
            {
                
                ActivateTutotialControls(controlType);

            }, 0.8f);

            ShowTutorial();
        }

        protected virtual void ActivateTutotialControls(PlayerCharacterStepController.StepVariation controlType)
        {
            InputHandler.EventScreenTouchedEnded += OnScreenTouched;
        }

        protected virtual void OnScreenTouched()
        {
            // Unsubscribing first makes a touch complete the tutorial only once.
            InputHandler.EventScreenTouchedEnded -= OnScreenTouched;
            OnTutorialComplited();
        }

        protected void OnTutorialComplited()
        {
            ViewInscription(_inscriptionText);
            HideTutorial();
            _touchedCallback.SafeInvoke();
        }
    }
}
