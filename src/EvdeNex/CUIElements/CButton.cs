/*
 * A UI button wrapper over serialized Text, Button and Image references. Start adds a click sound
 * through the services locator. Each UI state change enables or disables the Animator,
 * interactivity and a white or gray tint together. The other properties read or write the wrapped
 * components directly.
 */
using System;
using Assets.Game.Scripts.Services;
using UnityEngine;
using UnityEngine.UI;


namespace EvdeNex.CUIElements
{
    [Serializable]
    public class CButton : BaseUIElement
    {
        [SerializeField] protected Text _textScript;
        [SerializeField] protected Button _buttonScript;
        [SerializeField] protected Image _imageScript;

        private Button _buttonComponent;
        private Animator _animator;

        protected override void Start()
        {
            base.Start();
            // The listener is added in Start, so each click plays the "click" sound through the
            // audio service.
            ButtonComponent.onClick.AddListener(delegate()
            {
                ServicesLocator.AudioService.PlaySound("click");
            });
        }

        /// <summary>
        /// Disable and InteractionDisabled give the same result here; any other state value changes
        /// nothing.
        /// </summary>
        protected override void OnUIStateSettedAction(UIStates state)
        {
            switch (state)
            {
                case UIStates.Enable:
                    if (Animator != null) Animator.enabled = true;
                    SetInteractableWithLook(true);
                    Interactable = true;
                    break;
                case UIStates.Disable:
                case UIStates.InteractionDisabled:
                    if (Animator != null) Animator.enabled = false;
                    SetInteractableWithLook(false);
                    Interactable = false;
                    break;
            }
        }

        public void SetInteractableWithLook(bool interactable)
        {
            Interactable = interactable;

            // Without an image only interactivity changes, and the colour is left as it is.
            if (_imageScript == null) return;

            ButtonColor = interactable ? Color.white : Color.gray;
        }

        public string Text
        {
            get { return _textScript.text; }
            set { _textScript.text = value; }
        }

        public Color TextColor
        {
            get { return _textScript.color ; }
            set { _textScript.color = value; }
        }

        public virtual Color ButtonColor
        {
            get { return _imageScript.color; }
            set { _imageScript.color = value; }
        }

        public Animator Animator
        {
            // Looked up on first read and cached; a null result is looked up again on the next
            // read.
            get { return _animator ?? (_animator = gameObject.GetComponent<Animator>()); }
        }

        public bool Interactable
        {
            get { return _buttonScript.interactable; }
            set { _buttonScript.interactable = value; }
        }

        public Button ButtonComponent
        {
            // Fetches the Button component on _buttonScript's own object and caches it.
            get { return _buttonComponent ?? (_buttonComponent = _buttonScript.GetComponent<Button>()); }
        }
    }
}
