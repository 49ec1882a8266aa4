using System;
using EvdeNex.CUIElements;
using UnityEngine;

[System.Serializable]
public class UIShadowLabel : EvdeNex.CUIElements.CLabel
{
  #region member variables

  [UnityEngine.SerializeField]
  private EvdeNex.CUIElements.CLabel _forwardLabel;

  #endregion


  #region properties

  public override string Text
  {
    get { return base.Text; }
    // Each write goes to both labels, so _forwardLabel must be assigned. Reads return only this
    // label's text.
    set { base.Text = _forwardLabel.Text = value; }
  }

  #endregion
}
