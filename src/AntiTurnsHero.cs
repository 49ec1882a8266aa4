/*
 * Hero variant that blocks every RotateEffect and lets all other effects apply.
 */
using UnityEngine;

public class AntiTurnsHero : Hero
{
  public AntiTurnsHero()
  {
    
  }

  public override bool NeedEffect(PanelCharacterHandler panel, FieldObjectEffectBase effect, PlayerCharacterHandler player)
  {
    if (effect is RotateEffect)
    {
      return false;
    }
    return true;
  }
}
