/*
 * Tutorial step for a double step. In touch mode it counts screen touches and completes on the
 * second one. In button mode the inherited button listener completes it on a single press of the
 * double-step button. It toggles the DoubleStep object on the ControlTutorial.
 */
using System;
using EvdeNex.CUIElements;

namespace Assets.Game.Scripts.UI.HUD.InfinitLevel.Tutorial
{
    public class TwoStepTutorialUIController : StepTutorialUIController
    {
        private static readonly string InscriptionText = LocalizedText.WellDodeId;

        private int _screenTouches;

        public TwoStepTutorialUIController(Action<string> viewInscription, InputHandlerBase inputHandler, CButton controlButton) : base(InscriptionText, viewInscription, inputHandler, controlButton)
        {
        }

        protected override void ActivateTutotialControls(PlayerCharacterStepController.StepVariation controlType)
        {
            if (controlType == PlayerCharacterStepController.StepVariation.TapOrTwo)
            {
                // The count restarts at zero on each touch-mode activation, so touches from an
                // earlier run do not carry over.
                _screenTouches = 0;
            }

            base.ActivateTutotialControls(controlType);
        }

        protected override void OnScreenTouched()
        {
            _screenTouches += 1;
            // Example: the first touch makes the count 1 and is ignored. The second makes it 2,
            // and the base handler unsubscribes and completes, so a third touch never arrives.
            if (_screenTouches == 2)
            {
                base.OnScreenTouched();
            }
        }


        protected override void ShowTutorial()
        {
            ControlTutorial.ShowTutorial(ControlTutorial.TutorialState.DoubleStep, true);
        }

        protected override void HideTutorial()
        {
            ControlTutorial.ShowTutorial(ControlTutorial.TutorialState.DoubleStep, false);
        }
    }
}
