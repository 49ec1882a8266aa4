/*
 * Hero giving a one-time armor: the constructor hides armor on the jogging ball and shows it on
 * the moving ball. The first DeadEffect that arrives while that ball is the jogging ball and is
 * not immortal breaks the armor and is blocked.
 */
using UnityEngine;
using Assets.Game.Scripts.Services;

public class ArmorBrothersHero : Hero
{
  private CharacterBall armorBall;
  private bool isArmor;

  public ArmorBrothersHero(CharacterBall joggingBall, CharacterBall movingBall)
  {
    joggingBall.HideArmor();
    armorBall = movingBall;
    armorBall.ShowArmor();
    isArmor = true;
  }

  public override bool NeedEffect(PanelCharacterHandler panel, FieldObjectEffectBase effect, PlayerCharacterHandler player)
  {
    if (isArmor && effect is DeadEffect && armorBall == player.JoggingBall && !armorBall.IsImmortal)
    {
      isArmor = false;
      ServicesLocator.AudioService.PlaySound("bubbleBoom");
      armorBall.BoomArmor();
      // Returning false cancels this death; with isArmor cleared, later deaths return true.
      return false;
    }

    return true;
  }
}
