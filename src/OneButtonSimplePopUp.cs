/*
 * Single-button message popup: Init sets the label text and replaces every click listener with the
 * given action, so reusing the popup never stacks handlers.
 */
using System;
using EvdeNex.CUIElements;
using EvdeNex.NavigationController.Popup;
using UnityEngine;

public class OneButtonSimplePopUp : BasePopup
{
	[SerializeField]
	private CButton _button;

	[SerializeField]
	private CLabel _label;

	public void Init(string text, Action buttonAction)
	{
		_label.Text = text;
		_button.ButtonComponent.onClick.RemoveAllListeners();
		_button.ButtonComponent.onClick.AddListener(() => buttonAction.SafeInvoke());
	}
}
