/*
 * Plays the blur set up by Reset with false, then returns the element through the callback.
 */
using System;
using EvdeNex;

public class UIBlurDeactivationAnimation : UIBlurAnimation {
    public override void Play(BaseUIElement uiElement, Action<BaseUIElement> callback) {
        _blurAnimationComponent.Play(false, isActivated => callback.SafeInvoke(uiElement));
    }
}
