/*
 * Makes the jogging ball immortal for _immortallyTime seconds and keeps each immortal ball's
 * elapsed time in a dictionary. Execute only registers the ball or resets its timer. Update
 * advances the timers each frame and returns expired balls to the usual type. Success is reported
 * when the last tracked ball expires, and failure if level movement stops while balls are still
 * tracked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Game.Scripts.GameField.Level;
using Assets.Game.Scripts.Scenes;
using UnityEngine;

/// <summary>
/// Управляет эффектом бессмертия.
/// </summary>
[Serializable]
public class ImmortalityEffect : FieldObjectEffectBase
{
    #region Variable declarations

    /// <summary>
    /// Обработчик персонажа.
    /// </summary>
    private PlayerCharacterHandler _characterHandler;

    /// <summary>
    /// Время бессмертия.
    /// </summary>
    [SerializeField] private float _immortallyTime = 8f;

    /// <summary>
    /// Шары с счетчиком времени бессмертия.
    /// </summary>
    private Dictionary<CharacterBall, float> _immortalBallsDictionary = new Dictionary<CharacterBall, float>();

    #endregion Variable declarations

    #region MonoBehaviour

    /// <summary>
    /// Вызывается каждый кадр.
    /// </summary>
    public void Update()
    {
        if (_immortalBallsDictionary.Count == 0)
            return;

        // Keys are copied to a list because the dictionary is changed inside both loops.
        var ballsList = _immortalBallsDictionary.Keys.ToList();
        // When level movement has stopped, every tracked ball loses immortality and the effect
        // ends as unsuccessful.
        if (GameSceneHandler.IsLevelMovingStarted == false)
        {
            foreach (var ball in ballsList)
            {
                ball.ChangeTypeAsync(BallType.Usual);
                ball.IsImmortal = false;
            }
            _immortalBallsDictionary.Clear();
            OnUnSuccessfullyComplitedAction();
            return;
        }

        for (var i = 0; i < ballsList.Count; i++)
        {
            var ball = ballsList[i];
            var time = _immortalBallsDictionary[ball];
            time += Time.deltaTime;
            // For example, with 8 seconds allowed and 7.99 elapsed, a 0.02 s frame gives 8.01 and
            // the ball expires.
            if (time >= _immortallyTime)
            {
                ball.ChangeTypeAsync(BallType.Usual);
                ball.IsImmortal = false;
                _immortalBallsDictionary.Remove(ball);
                if(_immortalBallsDictionary.Count == 0)
                    OnSuccessfullyComplitedAction();
                // The loop stops after one expiry, so balls later in the list skip their increment
                // for this frame.
                break;
            }
            _immortalBallsDictionary[ball] = time;
        }
    }

    #endregion MonoBehaviour

    #region Methods

    /// <summary>
    /// Выполняет действие бессмертия.
    /// </summary>
    protected override void Execute(FieldObject fieldObject, PlayerCharacterHandler characterHandler)
    {
        // Cleared at once so later touches still reach Execute while a timer runs.
        _isUsed = false;
        var panel = fieldObject as PanelCharacterHandler;
        if (panel == null || characterHandler.CharacterState == PlayerCharacterState.Stay)
        {
            OnUnSuccessfullyComplitedAction();
            return;
        }

        _characterHandler = characterHandler;
        panel.ChangePanelState(PanelState.Touched);

        if (_characterHandler.JoggingBall.IsImmortal == false)
        {
            // The type changes only when the ball is not already immortal. The timer below is
            // reset either way, so a repeated touch restarts a full period.
            _characterHandler.JoggingBall.ChangeTypeAsync(BallType.Immortal, 1.1f);
        }
        _immortalBallsDictionary[_characterHandler.JoggingBall] = 0f;
    }

    /// <summary>
    /// Возвращает активировала ли символ?
    /// </summary>
    public bool IsBallActivateEffect(CharacterBall ball)
    {
        return _immortalBallsDictionary.Keys.Contains(ball);
    }
 
    #endregion Methods
}
