/*
 * Tutorial step for a single step. It toggles the OnceStep object on the ControlTutorial.
 * StepTutorialUIController completes it on one screen touch or on one press of the supplied
 * control button, depending on the control type.
 */
using System;
using EvdeNex.CUIElements;

namespace Assets.Game.Scripts.UI.HUD.InfinitLevel.Tutorial
{
    public class OneStepTutorialUIController : StepTutorialUIController
    {
        private static readonly string InscriptionText = LocalizedText.GoodJobId;

        public OneStepTutorialUIController(Action<string> viewInscription, InputHandlerBase inputHandler, CButton controlButton) : base(InscriptionText, viewInscription, inputHandler, controlButton)
        {
        }

        protected override void ShowTutorial()
        {
            ControlTutorial.ShowTutorial(ControlTutorial.TutorialState.OnceStep, true);
        }

        protected override void HideTutorial()
        {
            ControlTutorial.ShowTutorial(ControlTutorial.TutorialState.OnceStep, false);
        }
    }
}
