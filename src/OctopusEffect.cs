/*
 * Empties the character's hearts storage and has the touched panel throw the freed hearts, unless
 * the jogging ball is immortal or the character is standing.
 */
using Assets.Game.Scripts.Services;
using UnityEngine;

/// <summary>
/// Скидывает эффект октоподы.
/// </summary>
public class OctopusEffect : FieldObjectEffectBase
{
    /// <summary>
    /// Выполняет действие.
    /// </summary>
    protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
    {
        if (characterHandler.JoggingBall.IsImmortal)
        {
            OnUnSuccessfullyComplitedAction();
            return;
        }

        var panel = fieldObject as PanelCharacterHandler;
        if (panel == null || characterHandler.CharacterState == PlayerCharacterState.Stay)
        {
            OnUnSuccessfullyComplitedAction();
            return;
        }

        // Free returns how many hearts were removed, and the panel throws that many.
        var removedHeartsCount = characterHandler.HeartsStorage.Free();
        panel.ThrowHearts(removedHeartsCount);
        // Subscribed before the touch, so the end of the panel's animation sets it to Idle and
        // unsubscribes.
        panel.EventStateAnimationComplited += OnAnimationComplited; 
        panel.ChangePanelState(PanelState.Touched);
        ServicesLocator.AudioService.PlaySound("dead_effect");
        // Success is reported at once, without waiting for the panel animation.
        OnSuccessfullyComplitedAction();
    }

    private void OnAnimationComplited(PanelCharacterHandler panel)
    {
        panel.EventStateAnimationComplited -= OnAnimationComplited;
        panel.ChangePanelState(PanelState.Idle);
    }
}
