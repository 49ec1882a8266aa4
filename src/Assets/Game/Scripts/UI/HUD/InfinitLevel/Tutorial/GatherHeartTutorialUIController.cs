/*
 * Drives the heart-gathering tutorial step. Showing it switches on the GatherHeart object of the
 * given ControlTutorial and displays the hearts-end message at once. Completion comes from one
 * screen touch handled by the base class, which shows InscriptionText and switches the object off.
 */
using System;

namespace Assets.Game.Scripts.UI.HUD.InfinitLevel.Tutorial
{
    public class GatherHeartTutorialUIController : TutorialUIController
    {
        private static readonly string InscriptionText = LocalizedText.WellDodeId;
        private static readonly string MessageText = LocalizedText.TutorialHeartsEnd;

        public GatherHeartTutorialUIController(Action<string> viewInscription, InputHandlerBase inputHandler) : base(InscriptionText, viewInscription, inputHandler)
        {
        }

        protected override void ShowTutorial()
        {
            ControlTutorial.ShowTutorial(ControlTutorial.TutorialState.GatherHeart, true);

            ViewInscription(MessageText);
        }

        protected override void HideTutorial()
        {
            ControlTutorial.ShowTutorial(ControlTutorial.TutorialState.GatherHeart, false);
        }
    }
}
