/*
 * A label that copies every text assignment to a second forward label, so both show the same
 * string.
 */
using System;
using EvdeNex.CUIElements;
using UnityEngine;

[Serializable]
public class UIShadowLabel : CLabel
{
  #region member variables

  [SerializeField]
  private CLabel _forwardLabel;

  #endregion


  #region properties

  public override string Text
  {
    get { return base.Text; }
    set { base.Text = _forwardLabel.Text = value; }
  }

  #endregion
}
