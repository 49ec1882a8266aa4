/*
 * Maps a TutorialAreaType to a new tutorial controller for it. Every controller gets the shared
 * inscription display and input handler. The two step controllers also get their own control
 * button, while the heart controllers need none.
 */
using System;
using EvdeNex.CUIElements;

namespace Assets.Game.Scripts.UI.HUD.InfinitLevel.Tutorial
{
    public class TutorialUIControllerFactory
    {
        public static TutorialUIController GetController(TutorialAreaType type, Action<string> viewInscription, InputHandlerBase inputHandler, CButton onceStepControlButton, CButton twoStepControlButton)
        {
            switch (type)
            {
                case TutorialAreaType.OnceStep:
                    return new OneStepTutorialUIController(viewInscription, inputHandler, onceStepControlButton);
                case TutorialAreaType.DoubleStep:
                    return new TwoStepTutorialUIController(viewInscription, inputHandler, twoStepControlButton);
                case TutorialAreaType.StepOnHeart:
                    return new StepOnHeartTutorialUIController(viewInscription, inputHandler);
                case TutorialAreaType.GatherHeart:
                    return new GatherHeartTutorialUIController(viewInscription, inputHandler);
                default:
                    // Any other area type yields null; ViewStepTutorial logs that case and stops.
                    return null;
            }
        }
    }
}
