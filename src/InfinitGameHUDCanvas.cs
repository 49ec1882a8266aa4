/*
 * Endless-mode HUD built on HUDCanvas. It adds a lives counter bound to the current character's
 * hearts storage and a steps label hidden until the start touch. It creates step tutorials through
 * TutorialUIControllerFactory for the stored control type, and keeps a timed inscription label
 * that those tutorials use for their messages. While the base countdown runs, the tutorial variant
 * in use is hidden.
 */
using System;
using Assets.Game.Scripts.Characters.PlayerCharacter;
using Assets.Game.Scripts.Services;
using Assets.Game.Scripts.UI.HUD.InfinitLevel.Tutorial;
using EvdeNex;
using EvdeNex.CUIElements;
using DailyTasks;
using UnityEngine;
using UnityEngine.UI;

public class InfinitGameHUDCanvas : HUDCanvas
{
    /// <summary>
    /// Seconds an inscription stays visible.
    /// </summary>
    private const float IncriptionTime = 2;

    [SerializeField]
    private CLabel _stepsCountLabel;
    [SerializeField]
    private CLabel _livesCounterText;
    [SerializeField]
    private Image _livesCounterImage;

    [SerializeField]
    private CButton _onceStepControlButton;
    [SerializeField]
    private CButton _doubleStepControlButtons;
    [SerializeField]
    private CLabel _inscriptionLabel;

    protected override void Awake()
    {
        base.Awake();

        var controlType = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
		
        // In button mode both step buttons start disabled.
        if (controlType == PlayerCharacterStepController.StepVariation.TapOrTwoByButtons)
        {
            _onceStepControlButton.SetState(UIStates.Disable);
            _doubleStepControlButtons.SetState(UIStates.Disable);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // With no character yet the counter shows 0; OnCharacterHandlerChanged fills in the real
        // value later.
        if (_gameSceneHandler.PlayerCharacterHandler == null)
        {
            SetLivesCounter(0);
        }
        else
        {
            SetLivesCounter(_gameSceneHandler.PlayerCharacterHandler.HeartsStorage.GatheredOnLevel);
        }

        // Relies on base.OnEnable having already found _gameSceneHandler.
        _gameSceneHandler.CharacterHandlerChanged += OnCharacterHandlerChanged;
    }

    void OnCharacterHandlerChanged()
    {
        SetLivesCounter(_gameSceneHandler.PlayerCharacterHandler.HeartsStorage.GatheredOnLevel);
        // Subscribes to the new character's hearts storage so the counter follows later changes.
        _gameSceneHandler.PlayerCharacterHandler.HeartsStorage.UpdateGatheredOnLevelEvent += SetLivesCounter;
    }

    void SetLivesCounter(int value)
    {
        _livesCounterText.Text = value.ToString();
    }

    public override void OnScreenTouchedForStartGame()
    {
        // The steps label is shown before the base handler runs the start callback.
        ChangeScoresInfoState(true);
        base.OnScreenTouchedForStartGame();
    }

    public override void WaitTouchToStart(Action touchedCallback, bool isActivateTutorial = false)
    {
        ChangeScoresInfoState(false);
        base.WaitTouchToStart(touchedCallback, isActivateTutorial);
    }

    public void ViewStepTutorial(TutorialAreaType areaType, Action touchedCallback)
    {
        var controlType = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
		
        // Same lookup as ViewPrestartTutorial, but here a missing variant stops the method instead
        // of continuing.
        _controlTutorial = _tutorialVariants.Find((tutorial) => { return tutorial.ControlType == controlType; });

        if (_controlTutorial == null)
        {
            Assert.Test(false, "Can't find tutorial for control type: " + controlType);
            return;
        }

        // ViewInscription is the controllers' message sink. The controller is not stored here and
        // is reached only through the callbacks it registers.
        var tutorialController = TutorialUIControllerFactory.GetController(areaType, ViewInscription, _inputHandler, _onceStepControlButton, _doubleStepControlButtons);
        if (tutorialController == null)
        {
            Assert.Log("Undefined step tutorial type: " + areaType);
            return;
        }


        tutorialController.ViewTutorial(controlType, _controlTutorial, touchedCallback);
    }

    public override void ViewTimer(float time, Action elapsedCallback)
    {
        base.ViewTimer(time, elapsedCallback);

        if (_controlTutorial != null)
        {
            // The whole tutorial variant object is hidden during the countdown and shown again
            // once it ends.
            _controlTutorial.gameObject.SetActive(false);
        }
    }

    protected override void OnTimerElapsed()
    {
        // The base hides the timer, runs the elapsed callback and re-enables pause before the
        // tutorial reappears.
        base.OnTimerElapsed();

        if (_controlTutorial != null)
        {
            _controlTutorial.gameObject.SetActive(true);
        }
    }

    public void ViewInscription(string inscriptionText)
    {
        _inscriptionLabel.gameObject.SetActive(true);
        _inscriptionLabel.Text = inscriptionText;

        // The hide is not repeated: a newer message restarts the pending hide's timer, so it
        // shows for the full time.
        DelaysManager.Instance.ScheduleAction(() =>
            {
                _inscriptionLabel.gameObject.SetActive(false);
            }, IncriptionTime, false);
    }

    public void ChangeScoresInfoState(bool isActive)
    {
        _stepsCountLabel.gameObject.SetActive(isActive);
    }

    public void ShowAnimatedMessage(string message)
    {

        DailyTasksManager.Instance.viewTaskDone.Show(message);
    }

    public CLabel StepsCountLabel { get { return _stepsCountLabel; } }
}
