/*
 * Base hero whose hooks do nothing on swaps and let every effect apply.
 */
using UnityEngine;

public class Hero
{
  public Hero()
  {
    
  }

  public virtual void SwapBallsRoles()
  {
    
  }

  public virtual bool NeedEffect(PanelCharacterHandler panel, FieldObjectEffectBase effect, PlayerCharacterHandler player)
  {
    return true;
  }
}
