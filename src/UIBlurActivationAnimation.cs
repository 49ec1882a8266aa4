/*
 * Plays the blur set up by Reset forward, then returns the element through the callback.
 */
using System;
using EvdeNex;
using UnityEngine;

[Serializable]
public class UIBlurActivationAnimation : UIBlurAnimation
{
    public override void Play(BaseUIElement uiElement, Action<BaseUIElement> callback)
    {
        _blurAnimationComponent.Play(true, isActivated => callback.SafeInvoke(uiElement));
    }
}
