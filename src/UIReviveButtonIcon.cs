/*
 * Serialized references to a revive button icon's label and image plus its icon type, exposed
 * through read-only properties.
 */
using UnityEngine;
using UnityEngine.UI;
using EvdeNex.CUIElements;

[System.Serializable]
public class UIReviveButtonIcon : MonoBehaviour
{
  #region member variables

  /// <summary>
  /// _type is public, so other code can set it directly even though the Type property has only a
  /// getter.
  /// </summary>
  [SerializeField]
  public IconType _type;

  [SerializeField]
  private CLabel _label;

  [SerializeField]
  private Image _image;

  #endregion


  #region properties

  public Image Image
  {
    get { return _image; }
  }

  public IconType Type
  {
    get { return _type; }
  }

  public CLabel Label
  {
    get { return _label; }
  }

  #endregion


  #region types

  public enum IconType
  {
    OneDigit,
    TwoDigit,
    OneDigitWithOneNumber,
    TwoDigitWithOneNumber,
  }

  #endregion
}
