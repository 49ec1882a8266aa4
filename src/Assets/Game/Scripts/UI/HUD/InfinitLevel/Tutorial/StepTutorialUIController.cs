/*
 * Base for tutorials that finish either on a screen touch or on a press of an on-screen button,
 * chosen by the control type given at activation. Each route unsubscribes its handler before
 * calling OnTutorialComplited, so completion happens once per activation.
 */
using System;
using EvdeNex.CUIElements;
using UnityEngine.Events;

namespace Assets.Game.Scripts.UI.HUD.InfinitLevel.Tutorial
{
    public abstract class StepTutorialUIController : TutorialUIController
    {
        private readonly CButton _controlButton;

        protected StepTutorialUIController(string inscriptionText, Action<string> viewInscription, InputHandlerBase inputHandler, CButton controlButton) : base(inscriptionText, viewInscription, inputHandler)
        {
            _controlButton = controlButton;
        }

        /// <summary>
        /// Only TapOrTwo listens for screen touches; every other control type waits for a click on
        /// _controlButton instead.
        /// </summary>
        protected override void ActivateTutotialControls(PlayerCharacterStepController.StepVariation controlType)
        {
            if (controlType == PlayerCharacterStepController.StepVariation.TapOrTwo)
            {
                InputHandler.EventScreenTouchedEnded += OnScreenTouched;
            }
            else
            {
                _controlButton.ButtonComponent.onClick.AddListener(OnButtonPressed);
            }
        }

        void OnButtonPressed()
        {
            _controlButton.ButtonComponent.onClick.RemoveListener(OnButtonPressed);
            OnTutorialComplited();
        }
    }
}
