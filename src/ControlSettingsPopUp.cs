/*
 * Popup that shows a control-scheme panel only while it is open. Clicks that arrive while it is
 * disappearing are ignored.
 */
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class ControlSettingsPopUp : BasePopup
{
  [SerializeField]
  private UIChangeControlPanel _changeControlPanel;

  public override void OnAppearedAction()
  {
    base.OnAppearedAction();
    _changeControlPanel.gameObject.SetActive(true);
  }

  public override void StartingDisappearingAction(bool isAnimated = true)
  {
    // The panel is hidden before the base disappearing logic runs, which removes its button
    // subscriptions.
    _changeControlPanel.gameObject.SetActive(false);
    base.StartingDisappearingAction(isAnimated);
  }

  public void OnCloseButtonClicked()
  {
    if (IsDisappearing)
      return;
    NavigationController.CloseCurrentPopUp();
  }
}
