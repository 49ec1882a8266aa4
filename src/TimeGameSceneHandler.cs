/*
 * Runs the timed mode. Each life collected from a panel adds one to the score. A countdown starts
 * when the character begins to move, and Update shows its time on the HUD. The game ends either
 * when the timer elapses or when the death effect applies. Both paths go through OnEndGameAction,
 * which completes the level, stops the reverse sound and movement and opens the timed game-over
 * popup.
 */
using Assets.Game.Scripts;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using EvdeNex.NavigationController;
using EvdeNex.NavigationController.Popup;
using UnityEngine;
using EvdeNex.NavigationController.Scene;
using System.Collections.Generic;
using System;

/// <summary>
/// Класс игровой сцены страданий
/// </summary>
public class TimeGameSceneHandler : GameSceneHandler
{
    #region Fields

    /// <summary>
    /// Length of a round in seconds; 30 unless changed in the inspector.
    /// </summary>
    [SerializeField] private float TimeToEndGameSec = 30;


    private CzTimer _endGameTimer = new CzTimer();

    private TimeGameHUDCanvas _timeGameHUDCanvas;



    #endregion

    #region Public Methods

    public override void Init()
    {
        base.Init();
        _timeGameHUDCanvas = ((TimeGameHUDCanvas)_uiHUDCanvas);

        _timeGameHUDCanvas.LivesScoreLabel.Text = "0";
    }

    #endregion

    #region Not Public Methods

    protected override void StartCharacterMovement()
    {
        base.StartCharacterMovement();

        // The handler detaches itself when the timer elapses.
        _endGameTimer.EventTimerElapsed += OnEndGameTimeElapsed;
        _endGameTimer.Start(TimeToEndGameSec);
    }

    protected override void OnStepWasMade(PanelCharacterHandler collidedPanel, PanelCharacterHandler repulsionPanel)
    {
        base.OnStepWasMade(collidedPanel, repulsionPanel);

        //если наступили на жизню
        if (collidedPanel.PanelInfo.GivenSumbjectType == GivenSubjectType.Live)
        {
            CurrentScore++;
            _timeGameHUDCanvas.LivesScoreLabel.Text = CurrentScore.ToString();
            collidedPanel.Body.DeactivateGivenObject(collidedPanel.PanelInfo.GivenSumbjectType);
            // The panel's subject is cleared, so stepping on it again does not count a second
            // life.
            collidedPanel.PanelInfo.GivenSumbjectType = GivenSubjectType.None;
        }
    }

    protected override void Update()
    {
        base.Update();

        // The label is only updated while the HUD is active, the level is loaded and movement has
        // started.
        if (IsElementActive == false || IsLevelLoaded == false || IsLevelMovingStarted == false)
            return;

        //снимаем время по таймеру и обновляем UI
        var timeWrapped = TimeSpan.FromSeconds(_endGameTimer.Tick());
        // Milliseconds use D1, which is a minimum width, so 75.25 seconds shows as 01:15:250.
        _timeGameHUDCanvas.EndGameTimerLabel.Text = string.Format("{0:D2}:{1:D2}:{2:D1}", timeWrapped.Minutes,
            timeWrapped.Seconds, timeWrapped.Milliseconds);
    }

    private void OnEndGameTimeElapsed()
    {
        _endGameTimer.EventTimerElapsed -= OnEndGameTimeElapsed;

        // Effects are turned off and movement stopped before the end-of-game steps run.
        EffectsPool.IsEffectsActive = false;
        PlayerCharacterHandler.MovementHandler.StopMovement();

        OnEndGameAction();
    }

    protected override void OnEffectApplaingComplited(FieldObjectEffectBase effect, bool isSuccesfull)
    {
        base.OnEffectApplaingComplited(effect, isSuccesfull);

        if (isSuccesfull == false)
            return;

        if (effect.Type == EffectType.Dead)
            OnEndGameAction();
    }

    protected override void OnBlockWillInstanted(Vector2 instantiatePosition, LevelBlock levelBlock)
    {
        base.OnBlockWillInstanted(instantiatePosition, levelBlock);
        // Unlike the endless mode, always passes false when waiting for the start touch.
        _uiHUDCanvas.WaitTouchToStart(OnTouchedForStart, false);
    }

    private void OnEndGameAction()
    {
        CompleteLevel();

        ServicesLocator.AudioService.Stop("reverse_direction");
        _uiHUDCanvas.ReverseMovementLaber.gameObject.SetActive(false);
        IsLevelMovingStarted = _uiHUDCanvas.IsElementActive = false;

        var popupArgs = new List<UnityEngine.Object>() { this };
        NavigationController.OpenPopUp(PopupType.TimeGameOver, popupArgs);
    }

    #endregion

    #region Properties

    public CzTimer EndGameTimer { get { return _endGameTimer; } }

    #endregion
}
