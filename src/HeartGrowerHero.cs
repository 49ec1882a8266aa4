  /*
   * Hero that counts ball-role swaps. Once more than 40 have happened, it turns the next Usual
   * panel passed to NeedEffect into a heart panel and restarts the count. It never blocks an
   * effect.
   */
  using UnityEngine;
  using Assets.Game.Scripts.Services;

  public class HeartGrowerHero : Hero
  {
    private const int WhenCountSwapBallsForGrowing = 40;

    private int countSwapBalls;

    public HeartGrowerHero()
    {
      countSwapBalls = 0;
    }

    public override void SwapBallsRoles()
    {
      countSwapBalls++;
    }

    public override bool NeedEffect(PanelCharacterHandler panel, FieldObjectEffectBase effect, PlayerCharacterHandler player)
    {
      // Strictly greater, so the 41st swap is the first that qualifies.
      if ((WhenCountSwapBallsForGrowing < countSwapBalls) && (panel.PanelType == PanelType.Usual))
      {
        panel.TransformToHeartPanel();
        countSwapBalls = 0;
        ServicesLocator.AudioService.PlaySound("heartPut");
      }
      return true;
    }
  }
