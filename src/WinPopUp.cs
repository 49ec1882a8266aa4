/*
 * A popup that adds nothing to BasePopup, so all its behaviour is inherited.
 */
using EvdeNex.NavigationController.Popup;
using UnityEngine;

public class WinPopUp : BasePopup
{
  #region member variables
  #endregion


  #region properties
  #endregion


  #region methods

  #endregion
}
