/*
 * A two-state button driven by an Animator. OnPressed raises WillPressedEvent and flips IsPressed.
 * The setter pushes the new value to the button and icon animators and, one tick later, marks a
 * state change as running. Update then polls the animator until it reaches the end state for the
 * new value, raises PressedEvent and clears the mark. Presses made while the mark is set are
 * ignored. Setting ButtonColor also tints the active-state image.
 */
using System;
using EvdeNex.CUIElements;
using UnityEngine;
using UnityEngine.UI;

public class CToggleButton : CButton
{
    protected const string TooglePressedAnimationStateName = "CButtonNormalPressed";
    protected const string TooglePressedIconAnimationStateName = "IconOFF";
    protected const string ToogleNormalIconAnimationStateName = "IconON";
    protected const string ToogleNormalAnimationStateName = "Normal";
    protected const string ChangeIcontAnimationConditionName = "IconActive";
    protected const string TooglePressedKeyName = "IsPressed";
    
    [SerializeField] private Animator _buttonAnimator;
    [SerializeField] private Animator _buttonIconAnimator;
    [SerializeField]private Image _activeStateImage;

    private bool _isPressed;
    /// <summary>
    /// Raised one tick after IsPressed changes and cleared by OnButtonPressedAction; while it is
    /// true, OnPressed returns without toggling.
    /// </summary>
    protected bool _isChangingStateAnimationStarted;

    protected string _pressedAnimationStateName;
    protected string _normalAnimationStateName;
    protected string _presedKeyName;

    public event Action<CToggleButton> WillPressedEvent;
    public event Action<CToggleButton> PressedEvent;
    public event Action OnButtonColorChanged;

    protected void Start()
    {
        base.Start();
        _pressedAnimationStateName = TooglePressedAnimationStateName;
        _normalAnimationStateName = ToogleNormalAnimationStateName;
        _presedKeyName = TooglePressedKeyName;
    }

    public virtual void OnPressed()
    {

        if (_isChangingStateAnimationStarted)
        {
            return;
        }

        WillPressedEvent.SafeInvoke(this);
        IsPressed = !_isPressed;
    }

    public void Update()
    {
        if (!_isChangingStateAnimationStarted)
        {
            return;
        }

        // Checks the state on layer 0 each frame; only the end state of the new value counts as
        // finished.
        if (_buttonAnimator.GetCurrentAnimatorStateInfo(0).IsName(_isPressed ? _pressedAnimationStateName : _normalAnimationStateName))
        {
            OnButtonPressedAction();
        }
    }

    protected virtual void OnButtonPressedAction()
    {
        PressedEvent.SafeInvoke(this);
        _isChangingStateAnimationStarted = false;
    }

    public bool IsPressed
    {
        get { return _isPressed; }
        set
        {
            // A disabled button keeps its value, so no animator change and no PressedEvent follow.
            if (CurrentState == EvdeNex.UIStates.Disable)
            {
                return;
            }

            _isPressed = value;
            _buttonAnimator.SetBool(_presedKeyName, IsPressed);
            DelaysManager.Instance.NextTickAction(() => { _isChangingStateAnimationStarted = true; }, true);


            if (_buttonIconAnimator != null)
            {
                // The icon parameter is the inverse of pressed, so it is true in the normal state.
                _buttonIconAnimator.SetBool(ChangeIcontAnimationConditionName, !_isPressed);
            }
        }
    }

    public override Color ButtonColor
    {
        get { return base.ButtonColor; }
        set
        {
            base.ButtonColor = value;
            // CButton.SetInteractableWithLook goes through this override, so the white or gray
            // enable tint also reaches this image.
            _activeStateImage.color = value;
            OnButtonColorChanged.SafeInvoke();
        }

    }
}
