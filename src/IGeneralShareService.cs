/*
 * Contract for sharing images, text, URLs or combinations of these. Each result reports the share
 * outcome and activity type through an optional per-call callback and through the
 * EventShareComplited event.
 */
using System;
using UnityEngine;

public interface IGeneralShareService
{
	event Action<ShareResultType, ShateActivityType> EventShareComplited;

	void ShareImage(Texture2D image, Action<ShareResultType, ShateActivityType> callback = null);

	void ShareText(string text, Action<ShareResultType, ShateActivityType> callback = null);

	void ShareUrl(string url, Action<ShareResultType, ShateActivityType> callback = null);

	void ShareTextAndUrlWithImage(string text, string url, Texture2D image, Action<ShareResultType, ShateActivityType> callback = null);

	/// <summary>
	/// Takes no image argument; the screenshot to attach is produced by the implementation.
	/// </summary>
	void ShareTextAndUrlWithScreenshot(string text, string url, Action<ShareResultType, ShateActivityType> callback = null);
}
