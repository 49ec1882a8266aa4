/*
 * Base heads-up display for a game scene, plus ControlTutorial, a set of tutorial objects for one
 * control scheme. The canvas waits for a start touch, optionally with a prestart tutorial matching
 * the stored control type. It runs a countdown whose label shows rounded seconds and then a go
 * label, handles the pause button, and shows and positions the control buttons. It also creates
 * PanelPointer arrows. Control-type-dependent parts read the type from the player profile each
 * time, so they follow any change to it.
 */
using System;
using System.Collections.Generic;
using Assets;
using Assets.Game.Scripts.Scenes;
using Assets.Game.Scripts.Services;
using EvdeNex;
using EvdeNex.CUIElements;
using UnityEngine;

/// <summary>
/// One tutorial variant for a single control scheme. ControlType names the scheme, and each
/// TutorialState maps to one GameObject that ShowTutorial switches on or off.
/// </summary>
[Serializable]
public class ControlTutorial : MonoBehaviour
{
    public enum TutorialState
    {
        Prestart,
        OnceStep,
        DoubleStep,
        StepOnHeart,
        GatherHeart
    }

    [SerializeField] private GameObject _prestartTutorialObject;
    [SerializeField] private GameObject _onceSteptutorialObject;
    [SerializeField] private GameObject _doubleStepTutorialObject;
    [SerializeField] private GameObject _stepOnHeartTutorialObject;
    [SerializeField] private GameObject _gatherHeartTutorialObject;

    [SerializeField] private PlayerCharacterStepController.StepVariation _controlType;

    public void ShowTutorial(TutorialState state, bool show)
    {
        switch (state)
        {
            case TutorialState.Prestart:
                _prestartTutorialObject.SetActive(show);
                break;
            case TutorialState.OnceStep:
                _onceSteptutorialObject.gameObject.SetActive(show);
                break;
            case TutorialState.DoubleStep:
                _doubleStepTutorialObject.gameObject.SetActive(show);
                break;
            case TutorialState.StepOnHeart:
                _stepOnHeartTutorialObject.gameObject.SetActive(show);
                break;
            case TutorialState.GatherHeart:
                _gatherHeartTutorialObject.gameObject.SetActive(show);
                break;
            default:
                // A value outside the enum throws instead of being ignored.
                throw new ArgumentOutOfRangeException("state", state, null);
        }
    }

    public PlayerCharacterStepController.StepVariation ControlType
    {
        get { return _controlType; }
    }

}

[SerializeField]
public class HUDCanvas : CCanvas
{
    [SerializeField]
    public CButton PauseButton;
    [SerializeField]
    private CLabel _touchForStartLabel;
    [SerializeField]
    private CLabel _timerLabel;
    [SerializeField]
    private CLabel _revertMovementDirectionLabel;
    [SerializeField]
    private GameObject _buttonControls;
    [SerializeField]
    private GameObject _additionalControls;

    [SerializeField]
    private GameObject _pointerPrefab;
    /// <summary>
    /// Pointers made by AddPanelPointer, kept so ClearAllPointers can destroy them together.
    /// </summary>
    protected List<PanelPointer> _pointers = new List<PanelPointer>();

    /// <summary>
    /// One ControlTutorial per control type; the one whose ControlType matches the stored type is
    /// picked at runtime.
    /// </summary>
    [SerializeField]
    protected List<ControlTutorial> _tutorialVariants;
    /// <summary>
    /// Variant currently in use; null until a prestart or step tutorial picks one.
    /// </summary>
    protected ControlTutorial _controlTutorial;

    private Action _touchedCallback;
    private Action _timerCallback;
    protected GameSceneHandler    _gameSceneHandler;
    protected InputHandlerBase _inputHandler;

    private CzTimer _timer = new CzTimer();
    /// <summary>
    /// Starting x of the additional controls, captured in Awake and reused as their offset when the
    /// button controls are visible.
    /// </summary>
    private float _buttonWidth;
    private bool _buttonControlsOn = true;

    protected override void Awake()
    {
        base.Awake();
        _timerLabel.IsElementActive = false;
        _touchForStartLabel.IsElementActive = false;
        _revertMovementDirectionLabel.gameObject.SetActive(false);
        _inputHandler = CharacterControllHandler.GetCurrentPlatformInputHandler();

        if (_additionalControls != null)
        {
            var rt = _additionalControls.transform as RectTransform;
            if (rt == null)
                return;
            // This captures the designed position before CheckButtonsShowState moves the panel,
            // which it first does in OnEnable, after Awake.
            _buttonWidth = rt.anchoredPosition.x;
            
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        CheckButtonsShowState();
        CheckTutorialRightVariant();
        // Subclasses use _gameSceneHandler right after base.OnEnable, so it must be found here.
        _gameSceneHandler = GameObject.FindObjectOfType<GameSceneHandler>();
    }

    protected virtual void Update()
    {
        // Advances the platform input handler each frame; the start-touch and tutorial handlers
        // subscribe to its events.
        _inputHandler.Tick();
    }

    public CLabel ReverseMovementLaber { get { return _revertMovementDirectionLabel; } }
    public bool ControlButtonsOn {
		get {
			return _buttonControlsOn;
		}
		// Setting the flag re-applies the visibility and position of both control groups at once.
		set {
            _buttonControlsOn = value;
            CheckButtonsShowState();
		}
	}

    public virtual void ViewTimer(float time, Action elapsedCallback)
    {
        _timerCallback = elapsedCallback;
        
        _timerLabel.gameObject.SetActive(true);

        // Subscribed on each call and removed again in OnTimerElapsed or ResetTimer.
        _timer.EventTimerElapsed += OnTimerElapsed;

        _timer.StartUnscaled(time, SetTimerLabelText);

        // The pause button stays disabled for the countdown and is re-enabled in OnTimerElapsed.
        PauseButton.SetState(UIStates.Disable);
    }

    public void ResetTimer()
    {
        _timerLabel.gameObject.SetActive(false);
        _timer.EventTimerElapsed -= OnTimerElapsed;
    }

    public void OnPauseButtonClicked()
    {
        // Unsubscribing the timer first keeps its elapsed callback from running while the pause
        // popup is open.
        ResetTimer();
        gameObject.SetActive(false);
		_gameSceneHandler.SetPauseState(true);
        EvdeNex.NavigationController.NavigationController.OpenPopUp(EvdeNex.NavigationController.Popup.PopupType.Pause, new List<UnityEngine.Object> { _gameSceneHandler }, false, true);
    }

    public virtual void WaitTouchToStart(Action touchedCallback, bool isActivateTutorial = false)
    {
        _touchForStartLabel.IsElementActive = true;
        // One start touch is awaited; OnScreenTouchedForStartGame unsubscribes itself.
        _inputHandler.EventTouchedStarted += OnScreenTouchedForStartGame;
        _touchedCallback = touchedCallback;
        // The pause button stays hidden until the start touch brings it back.
        PauseButton.gameObject.SetActive(false);

        if(isActivateTutorial) {
            ViewPrestartTutorial();
        }
    }

    public virtual void OnScreenTouchedForStartGame()
    {
        _inputHandler.EventTouchedStarted -= OnScreenTouchedForStartGame;
        _touchForStartLabel.IsElementActive = false;
        _touchedCallback.SafeInvoke();
        PauseButton.gameObject.SetActive(true);

		ControlButtonsOn = true;
        HidePrestartTutorial();
    }

    public void CheckButtonsShowState()
    {
        // Stays false when there are no button controls, so the additional controls then sit at x
        // 0.
        var isContoll = false;
        if (_buttonControls != null)
        {
            var type = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
			
            // Button controls appear only when ControlButtonsOn is set and the control type is
            // TapOrTwoByButtons.
            isContoll = ControlButtonsOn && type == PlayerCharacterStepController.StepVariation.TapOrTwoByButtons;
            _buttonControls.SetActive(isContoll);
        }

        if (_additionalControls != null)
        {
            _additionalControls.SetActive(ControlButtonsOn);
            // Example: with _buttonWidth 120 and the button controls shown, the additional
            // controls move to x 120; otherwise they move to x 0, keeping their y.
            var xPos = isContoll ? _buttonWidth : 0;
            var rt = _additionalControls.transform as RectTransform;
            if (rt == null)
                return;
            rt.anchoredPosition = new Vector2(xPos, rt.anchoredPosition.y);
        }
    }

    public void CheckTutorialRightVariant()
    {
        var currentControlType = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;

        // Acts only when a variant is already in use and enabled but belongs to a control type
        // other than the stored one. It then hides that variant's prestart object and shows the
        // matching one.
        if(_controlTutorial != null && _controlTutorial.enabled && _controlTutorial.ControlType != currentControlType)
        {
            _controlTutorial.ShowTutorial(ControlTutorial.TutorialState.Prestart, false);
            ViewPrestartTutorial();

        }
    }

    public void ViewPrestartTutorial()
    {
        var currentControleType = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>().ControlType;
		
        // List.Find returns the first variant with the matching type, or null.
        _controlTutorial = _tutorialVariants.Find((ControlTutorial tutorial) => { return tutorial.ControlType == currentControleType; });

        Assert.Test(_controlTutorial != null, "Can't find tutorial for control type: " + currentControleType);

        _controlTutorial.ShowTutorial(ControlTutorial.TutorialState.Prestart, true);

        // Control buttons stay hidden while the prestart tutorial is up;
        // OnScreenTouchedForStartGame turns them back on.
        ControlButtonsOn = false;
    }

    public void HidePrestartTutorial()
    {
        ControlButtonsOn = true;

        // The field is null when no tutorial was ever picked, for example on a start without a
        // tutorial.
        if(_controlTutorial != null)
        {
            _controlTutorial.ShowTutorial(ControlTutorial.TutorialState.Prestart, false);
        }
    }

    private void HideTimer()
    {
        _timerLabel.gameObject.SetActive(false);
    }

    protected virtual void OnTimerElapsed()
    {
        _timer.EventTimerElapsed -= OnTimerElapsed;
        HideTimer();
        // The callback runs after the label is hidden and before pause is re-enabled.
        _timerCallback.SafeInvoke();

        PauseButton.SetState(UIStates.Enable);
    }

    private void SetTimerLabelText(float timerTime)
    {
        // Rounds half to even via decimal: 2.5 gives 2 and 3.5 gives 4. Anything up to 0.5 gives
        // 0, which shows the go label instead of a number.
        int convertedTimerTime = (int)Math.Round((decimal)timerTime, MidpointRounding.ToEven);

        _timerLabel.Text = convertedTimerTime == 0 ? LocalizedText.GoTimerLabelId : convertedTimerTime.ToString();
    }

    public PanelPointer AddPanelPointer()
    {
        var newPointer = Instantiate(_pointerPrefab).GetComponent<PanelPointer>();
        // SetParent keeps world scale by default, so the local scale is reset to one afterwards.
        newPointer.transform.SetParent(transform);
        newPointer.transform.localScale = Vector3.one;

        _pointers.Add(newPointer);

        return newPointer;
    }

    public void ClearAllPointers()
    {
        for(int i = 0; i < _pointers.Count; i++)
        {
            // A pointer already gone with the canvas (a scene unload) has no object left to destroy.
            if (_pointers[i] != null)
                Destroy(_pointers[i].gameObject);
        }
        _pointers.Clear();
	}



}
