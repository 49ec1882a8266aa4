/*
 * Wraps a Canvas and its GraphicRaycaster and ties pointer input to the UI state. Enable turns the
 * raycaster on, while Disable and InteractionDisabled turn it off, so the canvas stays visible but
 * its graphics stop receiving raycasts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EvdeNex.CUIElements
{
    [Serializable]
    public class CCanvas : BaseUIElement
    {
        [SerializeField] private Canvas _canvasScript;
        [SerializeField] private GraphicRaycaster _graphicRaycasterScript;

        protected override void OnUIStateSettedAction(UIStates state)
        {
            switch (state)
            {
                case UIStates.Enable: RaycasterEnabled = true;
                    break;
                case UIStates.Disable:
                case UIStates.InteractionDisabled: RaycasterEnabled = false;                
                    break;
            }
        }

        public bool RaycasterEnabled
        {
            get { return _graphicRaycasterScript.enabled; }
            private set { _graphicRaycasterScript.enabled = value; }
        }
    }
}
