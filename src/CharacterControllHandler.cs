/*
 * Turns screen touches and two on-screen buttons into the step multiplier of a character's step
 * controller. Awake locks both buttons and creates the touch input handler. Init reads the saved
 * control preference, hooks the handler's touch-started event and the step controller's step-made
 * event, and applies a control type. Tick must run every frame so input is polled at all. Each
 * counted touch raises a counter that resets whenever a step is made, and DeInit unhooks
 * everything, but only after Init has run.
 */
using UnityEngine;
using Assets.Game.Scripts.Services;
using EvdeNex.CUIElements;
using EvdeNex;
using UnityEngine.EventSystems;

public class CharacterControllHandler : MonoBehaviour
{
    /// <summary>
    /// OnlyOne pins the multiplier to 1 and OnlyTwo pins it to 2. Full uses the counted touches,
    /// and Lock sets it to 0 with both buttons disabled.
    /// </summary>
    public enum TouchsControlType
    {
        OnlyOne,
        OnlyTwo,
        Full,
        Lock
    }

    [SerializeField]
    private CButton _onceStepControlButton;
    [SerializeField]
    private CButton _doubleStepControlButtons;

    private Movement _characterMovementComponent;
    private InputHandlerBase _inputHandler;
    /// <summary>
    /// Touches since the last step; ResetTouchsCount sets it back to 0 when the step controller
    /// raises EventWasMade.
    /// </summary>
    private int _touchsCount;
    private GameDataContainer _gameDataContainer;
    /// <summary>
    /// -1 means the live touch count becomes the multiplier; any other value (0, 1 or 2) is used as
    /// the multiplier directly.
    /// </summary>
    private int _strictTouchsNumber = -1;
    
    private bool _isInited;


    // Use this for initialization
    public void Awake()
    {
        // Going through the property disables both buttons before Init, so both serialized buttons
        // must already be assigned when Awake runs.
        CurrentTouchsControType = TouchsControlType.Lock;
        _inputHandler = GetCurrentPlatformInputHandler();
    }

    private TouchsControlType _currentControleType = TouchsControlType.Lock;
    public TouchsControlType CurrentTouchsControType
    {
        get
        {
            return _currentControleType;
        }

        set
        {
            // Each case sets the button states and the fixed touch number; listeners added here
            // are removed only in DeInit.
            switch (value)
            {
                case TouchsControlType.OnlyOne:
                    _onceStepControlButton.SetState(UIStates.Enable);
                    _onceStepControlButton.ButtonComponent.onClick.AddListener(OnPressButton1);
                    _doubleStepControlButtons.SetState(UIStates.Disable);
                    _strictTouchsNumber = 1;
                    break;
                case TouchsControlType.OnlyTwo:
                    _onceStepControlButton.SetState(UIStates.Disable);
                    _doubleStepControlButtons.SetState(UIStates.Enable);
                    _doubleStepControlButtons.ButtonComponent.onClick.AddListener(OnPressButton2);
                    _strictTouchsNumber = 2;
                    break;
                case TouchsControlType.Full:
                    _onceStepControlButton.SetState(UIStates.Enable);
                    _onceStepControlButton.ButtonComponent.onClick.AddListener(OnPressButton1);
                    _doubleStepControlButtons.SetState(UIStates.Enable);
                    _doubleStepControlButtons.ButtonComponent.onClick.AddListener(OnPressButton2);
                    _strictTouchsNumber = -1;
                    break;
                case TouchsControlType.Lock:
                    _strictTouchsNumber = 0;
                    _onceStepControlButton.SetState(UIStates.Disable);
                    _doubleStepControlButtons.SetState(UIStates.Disable);
                    break;
                default:
                    Assert.Log("Undefined otuches control type: " + value);
                    break;
            }
            // The value is stored even when it hit the default case and was only logged.
            _currentControleType = value;
        }
    }

    public void Init(PlayerCharacterHandler characterHandler, TouchsControlType touchsControType)
    {
        // The ControlType from this container decides in OnTouchedStarted whether screen touches
        // count at all.
        _gameDataContainer = ServicesLocator.GameStorageService.PlayerProfile.GetContainer<GameDataContainer>();

        _characterMovementComponent = characterHandler.MovementHandler;
        CurrentTouchsControType = touchsControType;
        _inputHandler.EventTouchedStarted += OnTouchedStarted;
        _characterMovementComponent.StepController.EventWasMade += ResetTouchsCount;
        // DeInit checks this flag, so a DeInit without a prior Init returns before touching the
        // unset movement component.
        _isInited = true;
    }

    public void Tick()
    {
        _inputHandler.Tick();
    }

    public void DeInit()
    {
        if (!_isInited)
            return;
        _inputHandler.EventTouchedStarted -= OnTouchedStarted;
        _onceStepControlButton.ButtonComponent.onClick.RemoveListener(OnPressButton1);
        _doubleStepControlButtons.ButtonComponent.onClick.RemoveListener(OnPressButton2);
        _onceStepControlButton.SetState(UIStates.Disable);
        _doubleStepControlButtons.SetState(UIStates.Disable);
        _characterMovementComponent.StepController.EventWasMade -= ResetTouchsCount;
        _strictTouchsNumber = -1;
        _isInited = false;
    }

    /// <summary>
    /// Both panel arguments are ignored; the signature only has to match EventWasMade.
    /// </summary>
    private void ResetTouchsCount(PanelCharacterHandler colidedPanel, PanelCharacterHandler repulsionPanel)
    {
        _touchsCount = 0;
    }

    private void OnTouchedStarted()
    {
        // Touches count only when the saved control type is TapOrTwo and the character has started
        // moving.
        if (_gameDataContainer.ControlType == PlayerCharacterStepController.StepVariation.TapOrTwo)
        {
            if (_characterMovementComponent.IsStarted)
            {
                // Touches over UI for pointer 0 are skipped, so tapping a control button is not
                // also counted as a screen touch.
                if (EventSystem.current.IsPointerOverGameObject(0))
                    return;
                _touchsCount++;
                // In Full mode the second touch before a step sets the multiplier to 2; in OnlyOne
                // every touch sets 1, and in Lock every touch sets 0.
                _characterMovementComponent.StepController.StepMultiplier = _strictTouchsNumber == -1 ? _touchsCount : _strictTouchsNumber;
            }
        }
    }

    public void OnPressButton1()
    {
        // Before Init the movement component is null, so a press starts the game through the
        // scene's HUDCanvas instead of setting a multiplier.
        if (_characterMovementComponent == null)
        {
            var hudCanvas = FindObjectOfType<HUDCanvas>();
            hudCanvas.OnScreenTouchedForStartGame();
        }
        else if (_characterMovementComponent.IsStarted)
            _characterMovementComponent.StepController.StepMultiplier = 1;
    }

    public void OnPressButton2()
    {
        if (_characterMovementComponent == null)
        {
            var hudCanvas = FindObjectOfType<HUDCanvas>();
            hudCanvas.OnScreenTouchedForStartGame();
        }
        else if (_characterMovementComponent.IsStarted)
            _characterMovementComponent.StepController.StepMultiplier = 2;
    }

    #region INPUT_METHODS
    /// <summary>
    /// The returned handler is always FingerInput; nothing here selects KeyBoardInput.
    /// </summary>
    public static InputHandlerBase GetCurrentPlatformInputHandler()
    {
        return new FingerInput();
    }
    #endregion
}
