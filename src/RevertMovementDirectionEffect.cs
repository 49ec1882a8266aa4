/*
 * Reverses the character's movement on touch. It flips the direction and stops the character, then
 * after _delayTime reorients the level's panels from the touched panel, resumes movement and
 * reports success. Meanwhile the camera moves quickly toward a panel ahead in the new direction.
 * _panel and _scenehandler are stored for the delayed action and FastMoveCamera, and the panel
 * returns to Idle when its touch animation completes.
 */
using Assets.Game.Scripts.Scenes;
using UnityEngine;
using Assets.Game.Scripts.Services;

/// <summary>
/// Эффект развертывания направления движения.
/// </summary>
public class RevertMovementDirectionEffect : FieldObjectEffectBase 
{
    /// <summary>
    /// Скорость разворота камеры.
    /// </summary>
    [SerializeField] private float _revertCameraSpeed = 15f;

    /// <summary>
    /// Задержка отслеживания анимации.
    /// </summary>
    [SerializeField] private float _delayTime = 0.2f;

    /// <summary>
    /// Игровая сцена.
    /// </summary>
    private GameSceneHandler _scenehandler;

    /// <summary>
    /// Разворачивающая платформа.
    /// </summary>
    private PanelCharacterHandler _panel;

    /// <summary>
    /// Выполняет действие.
    /// </summary>
    protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
    {
        _panel = fieldObject as PanelCharacterHandler;
        // An immortal jogging ball ignores the effect only on panels numbered above 3;
        // lower-numbered panels still reverse it.
        if (_panel == null ||
            (characterHandler.JoggingBall.IsImmortal && _panel.PanelInfo.Number > 3) ||
            characterHandler.CharacterState == PlayerCharacterState.Stay)
        {
            OnUnSuccessfullyComplitedAction();
            return;
        }

        _scenehandler = FindObjectOfType<GameSceneHandler>();

        ServicesLocator.AudioService.PlaySound("revert_effect");

        // ChangeDirection applies the flip and returns the new direction, which the delayed
        // reorientation uses.
        var IsDirrectMovement = characterHandler.MovementHandler.ChangeDirection() == Movement.DirectionType.Direct;
        _panel.EventStateAnimationComplited += OnAnimationComplited;
        _panel.ChangePanelState(PanelState.Touched);
        // While Stay is set, the effects here that check for Stay fail.
        characterHandler.ChangeCharacterState(PlayerCharacterState.Stay);
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            _scenehandler.GameFieldHandler.LevelPathHandler
                .ChangePanelsOrientation(_panel.PanelInfo.Number, IsDirrectMovement);
            characterHandler.ChangeCharacterState(PlayerCharacterState.Move);
            OnSuccessfullyComplitedAction();
        }, _delayTime, true, false);
        // The camera starts moving during the pause rather than after it.
        FastMoveCamera();
    }

    /// <summary>
    /// Быстро перемещает камеру.
    /// </summary>
    private void FastMoveCamera()
    {
        // Falls back to the touched panel when no repulsion panel is recorded.
        var startPanel = _scenehandler.PlayerCharacterHandler.MovementHandler.StepController.LastRepulsionPanel ?? _panel;
        // The direction has already been flipped. For example, from panel 10 with multiplier 2 and
        // direction -1, the target is panel 8.
        var newTargetIndex = startPanel.PanelInfo.Number + _scenehandler.PlayerCharacterHandler.MovementHandler.StepController.MaxDistanceMultiplier *
            (int) _scenehandler.PlayerCharacterHandler.MovementHandler.Direction;
        // If no active panel has that number, the start panel stays the target.
        startPanel = _scenehandler.GameFieldHandler.LevelPathHandler.GetActivePanelByNumber(newTargetIndex) ?? startPanel;

        if (startPanel != null)
        {
            var point = (Vector2) startPanel.transform.position;
            // The camera point is shifted along the panel's up vector by CameraPointOffset.
            point += (Vector2) (startPanel.transform.up * _scenehandler.CameraMovementController.CameraPointOffset);
            _scenehandler.CameraMovementController.Move(point, _revertCameraSpeed);
        }

    }

    private void OnAnimationComplited(PanelCharacterHandler panel)
    {
        panel.EventStateAnimationComplited -= OnAnimationComplited;
        panel.ChangePanelState(PanelState.Idle);
    }
}
