/*
 * Sets up a two-button popup with a message and one callback per button.
 */
using System;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using UnityEngine.UI;

public class TwoButtonSimplePopUp : BasePopup
{
    [SerializeField] private CButton _cancelButton;
    [SerializeField] private CButton _confirmButton;
    [SerializeField] private CLabel _label;

    public void Init(string text, Action cancelAction, Action confirmAction)
    {
        this._label.Text = text;
        // Old listeners are removed first, so reusing the popup replaces its callbacks instead of
        // adding more.
        _cancelButton.ButtonComponent.onClick.RemoveAllListeners();
        _cancelButton.ButtonComponent.onClick.AddListener(() => cancelAction.SafeInvoke());

        _confirmButton.ButtonComponent.onClick.RemoveAllListeners();
        _confirmButton.ButtonComponent.onClick.AddListener(() => confirmAction.SafeInvoke());
    }
}
