/*
 * Shows the user ID in a label on wake, activating the label and then its background only when an
 * ID was obtained.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DaltavikGames.Unity;

namespace Assets.Game.Scripts.UI.PopUps
{
  public class UserIdBehaviour : MonoBehaviour
  {
    public Text TextComponent;
    public Image Background;

    public void Awake()
    {
      string daltavikId;
      // A failing lookup counts as no ID, so both objects are left untouched.
      try
      {
        daltavikId = Daltavik.Instance.GetDaltavikUID();
      }
      catch (Exception)
      {
        daltavikId = null;
      }

      if (TextComponent == null || string.IsNullOrEmpty(daltavikId))
      {
        return;
      }

      TextComponent.text = daltavikId;
      TextComponent.gameObject.SetActive(true);

      if (Background == null)
      {
        return;
      }

      Background.gameObject.SetActive(true);
    }
  }
}
