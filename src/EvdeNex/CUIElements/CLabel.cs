/*
 * Wraps a Text component, exposing its text, its colour and the component itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace EvdeNex.CUIElements
{
    [Serializable]
    public class CLabel : BaseUIElement
    {
        [SerializeField] private Text _textScript;

        /// <summary>
        /// Only Disable greys the label; Enable, InteractionDisabled and any other state set it
        /// white.
        /// </summary>
        protected override void OnUIStateSettedAction(UIStates state)
        {
            switch (state)
            {
                case UIStates.Disable:
                    Color = UnityEngine.Color.gray;
                    break;
                default:
                    Color = UnityEngine.Color.white;
                    break;
            }
        }

        public virtual string Text
        {
            get { return _textScript.text; }
            set { _textScript.text = value; }
        }

        public virtual Text TextScript
        {
            get { return _textScript; }
            set { _textScript = value; }
        }

        public Color Color
        {
            get { return _textScript.color; }
            set { _textScript.color = value; }
        }
    }
}
