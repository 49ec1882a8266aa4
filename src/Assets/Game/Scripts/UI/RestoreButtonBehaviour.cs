/*
 * Switches the restore button between its active and disabled looks, changing the text colour, the
 * icon animator's Waiting flag and interactability together.
 */
using UnityEngine;
using EvdeNex.CUIElements;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI
{
  public class RestoreButtonBehaviour : MonoBehaviour
  {
    public Color ActiveColor = new Color(58f / 255f, 1f, 239f / 255f);
    public Color DisabledColor = new Color(29f / 255f, 127f / 255f, 119f / 255f);

    public CButton CButtonScript;
    public Text Text;
    public Animator IconAnimator;

    public void Enable()
    {
      Text.color = ActiveColor;
      IconAnimator.SetBool("Waiting", false);
      CButtonScript.SetInteractableWithLook(true);
    }

    /// <summary>
    /// Disabling sets Waiting to true, so the icon plays its wait state while the button can't be
    /// pressed.
    /// </summary>
    public void Disable()
    {
      Text.color = DisabledColor;
      IconAnimator.SetBool("Waiting", true);
      CButtonScript.SetInteractableWithLook(false);
    }
  }
}
