/*
 * Handles a character landing on a heart panel. A HeartEaterHero takes a lowered heart, other
 * heroes make a lowered heart grow, and any hero takes a raised heart. Taking a heart adds one to
 * the hearts storage and plays a sound, and every accepted touch marks the panel touched and
 * reports success.
 */
using Assets.Game.Scripts.Services;

namespace Assets.Game.Scripts.GameField.Level.Effects
{
    /// <summary>
    /// Влияет ли панель на сердечки игрока.
    /// </summary>
    public class HeartEffect: FieldObjectEffectBase
    {
        /// <summary>
        /// Выполняет действие.
        /// </summary>
        protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
        {
            var panel = fieldObject as PanelCharacterHandler;

            // Other field objects and a standing character report failure and leave the heart
            // unchanged.
            if (panel == null || characterHandler.CharacterState == PlayerCharacterState.Stay)
            {
                OnUnSuccessfullyComplitedAction();
                return;
            }

            if (characterHandler.hero is HeartEaterHero && panel.heart.State == HeartMonobehaviour.AnimationType.IdleDown)
            {
                panel.heart.ChangeState(HeartMonobehaviour.AnimationType.TakeDown);
                characterHandler.HeartsStorage.Add();
                ServicesLocator.AudioService.PlaySound("heartTake");
            }
            else if (panel.heart.State == HeartMonobehaviour.AnimationType.IdleDown)
            {
                panel.heart.ChangeState(HeartMonobehaviour.AnimationType.Growing);
            }
            else if (panel.heart.State == HeartMonobehaviour.AnimationType.IdleUp)
            {
                panel.heart.ChangeState(HeartMonobehaviour.AnimationType.TakeUp);
                characterHandler.HeartsStorage.Add();
                ServicesLocator.AudioService.PlaySound("heartTake");
            }

            // This runs even when the heart is in none of the handled states, so the panel is
            // still touched.
            panel.ChangePanelState(PanelState.Touched);
            OnSuccessfullyComplitedAction();
        }
    }
}
