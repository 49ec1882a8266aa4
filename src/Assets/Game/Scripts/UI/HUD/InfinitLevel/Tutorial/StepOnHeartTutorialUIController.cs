/*
 * Tutorial step for stepping on a heart. It switches on the StepOnHeart object and displays the
 * hearts-start message right away. One screen touch, handled by the base class, then shows
 * DoneInscriptionText and switches the object off.
 */
using System;

namespace Assets.Game.Scripts.UI.HUD.InfinitLevel.Tutorial
{
    public class StepOnHeartTutorialUIController : TutorialUIController
    {
        private static readonly string DoneInscriptionText = LocalizedText.GoodJobId;
        private static readonly string MessageText = LocalizedText.TutorialHeartsStart;


        public StepOnHeartTutorialUIController(Action<string> viewInscription, InputHandlerBase inputHandler) : base(DoneInscriptionText, viewInscription, inputHandler)
        {
        }

        protected override void ShowTutorial()
        {
            ControlTutorial.ShowTutorial(ControlTutorial.TutorialState.StepOnHeart, true);
            ViewInscription(MessageText);
        }

        protected override void HideTutorial()
        {
            ControlTutorial.ShowTutorial(ControlTutorial.TutorialState.StepOnHeart, false);
        }
    }
}
