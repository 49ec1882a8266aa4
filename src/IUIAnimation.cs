/*
 * Contract for an animation on a BaseUIElement, with init, reset, and play with a completion
 * callback.
 */
using System;
using EvdeNex;

public interface IUIAnimation
{
	void Init(BaseUIElement uiElement);

	void Reset(BaseUIElement uiElement);

	void Play(BaseUIElement uiElement, Action<BaseUIElement> callback);
}
