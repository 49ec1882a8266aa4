/*
 * Kills the character when it lands on a panel, unless the jogging ball is immortal or the
 * character is standing. Execute sets the Dead state, schedules completion one second later,
 * touches the panel and flings the former jogging ball away on a joint tied to the panel. The
 * _character and _panel fields carry this context into MadeDeadImpulse and the delayed callbacks.
 * Success is reported only from OnAnimationComplited, which puts the panel into the Wish state.
 */
using UnityEngine;
using Assets.Game.Scripts.Services;

/// <summary>
/// Эффект причиняющий смерть игроку.
/// </summary>
public class DeadEffect : FieldObjectEffectBase 
{
    #region Variable declarations

    /// <summary>
    /// Персонаж.
    /// </summary>
    private PlayerCharacterHandler _character;

    /// <summary>
    /// Платформа, игравшая роль смерти.
    /// </summary>
    private PanelCharacterHandler _panel;

    /// <summary>
    /// Сила начального импульса смерти.
    /// </summary>
    [SerializeField] private float _startDeadFrequncy = 0.8f;

    /// <summary>
    /// Сила конечного импульса смерти.
    /// </summary>
    [SerializeField] private float _endDeadFrequency = 1f;

    /// <summary>
    /// Задержка между начальным и задержка смерти.
    /// </summary>
    [SerializeField] private float _endDeadAnimationDelayTime = 0.4f;

    /// <summary>
    /// Стартова сила импульса из-за которого произошла смерть.
    /// </summary>
    [SerializeField] private float _deadImpulseForce = 40f;

    #endregion Variable declarations

    #region Methods

    /// <summary>
    /// Выполняет действие.
    /// </summary>
    protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
    {
        // An immortal jogging ball is checked before the panel, so it fails on any field object.
        if (characterHandler.JoggingBall.IsImmortal)
        {
            OnUnSuccessfullyComplitedAction();
            return;
        }

        _panel = fieldObject as PanelCharacterHandler;
        if (_panel == null || characterHandler.CharacterState == PlayerCharacterState.Stay)
        {
            OnUnSuccessfullyComplitedAction();
            return;
        }

        _character = characterHandler;
        _character.ChangeCharacterState(PlayerCharacterState.Dead);

        // Completion is driven by this one-second timer. The lambda passes _panel to match the
        // handler's parameter.
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() => OnAnimationComplited(_panel), 1f, true, true);

        _panel.ChangePanelState(PanelState.Touched);

        ServicesLocator.AudioService.PlaySound("dead_effect");
        ServicesLocator.AudioService.PlaySound("dead_sound");

        MadeDeadImpulse();
    }

    /// <summary>
    /// Создает эффект смерти.
    /// </summary>
    private void MadeDeadImpulse()
    {
        // The ball is captured before SwapBallsRoles, so deadBall stays the ball that was jogging
        // when death happened.
        var deadBall = _character.JoggingBall;
        _character.SwapBallsRoles();
        var impulseForce = new Vector2();
        PlayerCharacterStepController.CalcImpulseForceVector(ref impulseForce, _panel, _deadImpulseForce,
            (Movement.DirectionType)((int)_character.MovementHandler.Direction * -1));
        // The ball is detached from alignment and from its distance joint. Drag drops to zero and
        // mass and gravity scale are set to one, so it moves freely under the impulse.
        deadBall.AlignPoint = null;
        deadBall.DistanceJoint.enabled = false;
        deadBall.rigidbody2D.drag = 0f;
        deadBall.rigidbody2D.mass = deadBall.rigidbody2D.gravityScale = 1f;
        // The dead joint ties the ball to the panel's body, starting at _startDeadFrequncy.
        deadBall.DeadJoint.enabled = true;
        deadBall.DeadJoint.frequency = _startDeadFrequncy;
        deadBall.DeadJoint.connectedBody = _panel.Body.rigidbody2D;
        deadBall.DeadJoint.enableCollision = true;
        deadBall.rigidbody2D.AddForce(impulseForce, ForceMode2D.Impulse);
        
        _character.MovingBall.Body.ActiveBallType.PlayAnimation("Death", false);

        // After _endDeadAnimationDelayTime (0.4 s by default) the distance joint is restored, the
        // dead joint moves to _endDeadFrequency, and the moving ball is registered for alignment
        // again.
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            deadBall.DistanceJoint.enabled = true;
            deadBall.DeadJoint.frequency = _endDeadFrequency;
            _character.MovementHandler.StepController.CharacterAlignController.Register(_character.MovingBall);
        }, _endDeadAnimationDelayTime, true, false);
    }

    /// <summary>
    /// По окончании анимаци.
    /// </summary>
    private void OnAnimationComplited(PanelCharacterHandler panel)
    {
        _panel.EventStateAnimationComplited -= OnAnimationComplited;
        // This runs one second after Execute, so callers see completion only after the death
        // sequence.
        _panel.ChangePanelState(PanelState.Wish);
        OnSuccessfullyComplitedAction();
    }

    #endregion Methods
}
