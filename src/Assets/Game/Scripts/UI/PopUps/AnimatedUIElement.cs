/*
 * Runs a show/hide lifecycle for a UI component whose subclasses supply the open and close
 * animations and the checks that report them. Show and Hide flip IsOpened, keep one pending
 * callback, start the animation and, through DelaysManager, raise a flag on the next tick. From
 * then on Update polls every frame until a subclass check reports the opening or closing state,
 * then raises ShowingChanged and runs the callback once. A call that matches the current state
 * skips the animation and runs its callback at once.
 */
using System;

namespace Assets.Game.Scripts.UI.PopUps
{
  public abstract class AnimatedUiElement : UnityEngine.MonoBehaviour
  {
    private bool _isChangingStateAnimationEnded;
    private Action _onAnimationEndedAction;
    public event Action<bool> ShowingChanged;

    public virtual bool IsOpened { get; set; }

    protected abstract void PlayOpenAnimation();

    protected abstract void PlayCloseAnimation();

    public virtual void Show(Action onOpenedCallback = null)
    {
      if (IsOpened)
      {
        if (onOpenedCallback != null)
          onOpenedCallback();
      }
      else
      {
        IsOpened = true;
        // There is a single callback slot, so calling Hide before the open finishes replaces this
        // callback and the earlier one never runs.
        _onAnimationEndedAction = onOpenedCallback;
        SingletonGameObject<DelaysManager>.Instance.NextTickAction(() => _isChangingStateAnimationEnded = true);
        PlayOpenAnimation();
      }
    }

    public virtual void Hide(Action onClosedCallback = null)
    {
      if (!IsOpened)
      {
        if (onClosedCallback != null)
          onClosedCallback();
      }
      else
      {
        IsOpened = false;
        _onAnimationEndedAction = onClosedCallback;
        SingletonGameObject<DelaysManager>.Instance.NextTickAction(() => _isChangingStateAnimationEnded = true);
        PlayCloseAnimation();
      }
    }

    public void SetShowing(bool show, Action callback = null)
    {
      if (IsOpened == show)
      {
        if (callback == null)
          return;
        callback();
      }
      else
      {
        if (show)
          Show(callback);
        else
          Hide(callback);
      }
    }

    public virtual void Update()
    {
      // The flag stays raised until a check returns true, so polling continues on every frame in
      // between.
      if (!_isChangingStateAnimationEnded)
        return;
      if (IsOpeningAnimation())
        OnStateChangedAction(true);
      else if (IsClosingAnimation())
        OnStateChangedAction(false);
    }

    private void OnStateChangedAction(bool isOpened)
    {
      _isChangingStateAnimationEnded = false;
      if (ShowingChanged != null)
        ShowingChanged(isOpened);
      if (_onAnimationEndedAction == null)
        return;
      // The slot is cleared before the call, so a callback that calls Show or Hide again can store
      // its own callback without it being wiped here.
      Action animationEndedAction = _onAnimationEndedAction;
      _onAnimationEndedAction = null;
      animationEndedAction();
    }

    protected abstract bool IsClosingAnimation();

    protected abstract bool IsOpeningAnimation();
  }
}
