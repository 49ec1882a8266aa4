using UnityEngine;
using EvdeNex.CUIElements;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI
{
  public class RestoreButtonBehaviour : MonoBehaviour
  {
    public Color ActiveColor = new Color(58, 255, 239);
    public Color DisabledColor = new Color(29, 127, 119);

    public CButton CButtonScript;
    public Text Text;
    public Animator IconAnimator;

    /// <summary>
    /// Enable and Disable mirror each other. The "Waiting" animator flag is cleared here and set on
    /// Disable.
    /// </summary>
    public void Enable()
    {
      Text.color = ActiveColor;
      IconAnimator.SetBool("Waiting", false);
      CButtonScript.SetInteractableWithLook(true);
    }

    public void Disable()
    {
      Text.color = DisabledColor;
      IconAnimator.SetBool("Waiting", true);
      CButtonScript.SetInteractableWithLook(false);
    }
  }
}
