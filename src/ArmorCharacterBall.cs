/*
 * CharacterBall whose armor show, hide and break calls go to a serialized ArmorBubble's idle, hide
 * and boom animations.
 */
using UnityEngine;

[System.Serializable]
public class ArmorCharacterBall : CharacterBall
{
  [SerializeField]
  private ArmorBubble bubble;  

  public override void ShowArmor()
  {
    bubble.PlayIdle();
  }
    
  public override void HideArmor()
  {
    bubble.Hide();
  }

  public override void BoomArmor()
  {
    bubble.PlayBoom();
  }
}
