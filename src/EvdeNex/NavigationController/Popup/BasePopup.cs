/*
 * Popup element that exposes its serialized type, which keys the popup cache, and its main panel;
 * the default close button handler closes whichever popup is current.
 */
using System;
using Assets.Plugins.ValdariaUtils;
using EvdeNex.CUIElements;
using UnityEngine;

namespace EvdeNex.NavigationController.Popup
{
    [Serializable]
    public abstract class BasePopup : BaseControlledUIElement
    {
        [SerializeField] protected PopupType _popUpType;
        [SerializeField] protected CPanel _mainPanel;

        protected BasePopup() {}

        public PopupType PopupType
        {
            get { return _popUpType; }
        }

        public virtual void CloseButtonHandler()
        {
            NavigationController.CloseCurrentPopUp();
        }

        public CPanel MainPanel
        {
            get { return _mainPanel; }
        }
    }
}
