/*
 * Rotates the camera by _rotationAngle (90 by default) when a moving character with a non-immortal
 * jogging ball touches a panel. It plays a sound and marks the panel touched before reporting
 * success.
 */
using Assets.Game.Scripts.Scenes;
using UnityEngine;
using Assets.Game.Scripts.Services;

/// <summary>
/// Эффект поворота персонажа.
/// </summary>
public class RotateEffect : FieldObjectEffectBase 
{
    /// <summary>
    /// Величина угла поворота.
    /// </summary>
    [SerializeField] private float _rotationAngle = 90f;

    /// <summary>
    /// Игровая сцена.
    /// </summary>
    private GameSceneHandler _gameSceneHandler;

    /// <summary>
    /// Выполняет действие.
    /// </summary>
    protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
    {
        // An immortal jogging ball fails the effect on any field object.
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

        ServicesLocator.AudioService.PlaySound("rotate_effect");

        panel.ChangePanelState(PanelState.Touched);
        // The scene handler is looked up on every execution instead of being kept from an earlier
        // one.
        _gameSceneHandler = FindObjectOfType<GameSceneHandler>();
        _gameSceneHandler.CameraMovementController.Rotate(_rotationAngle);
        OnSuccessfullyComplitedAction();
    }
}
