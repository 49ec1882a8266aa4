/*
 * Base for appear and disappear animations: the element binds it in Init, calls Reset then Play,
 * and waits for Play's callback to count it finished.
 */
using System;
using UnityEngine;
using EvdeNex;

public abstract class UIAnimationBase : MonoBehaviour, IUIAnimation
{
    protected UIAnimationBase() {}

    public BaseUIElement UIElement { get; protected set; }

    public virtual void Init(BaseUIElement uiElement)
    {
        UIElement = uiElement;
    }

    public abstract void Reset(BaseUIElement uiElement);
    public abstract void Play(BaseUIElement uiElement, Action<BaseUIElement> callback);  
}
