/*
 * Share service that never shares: every method ignores its content and schedules, through the
 * DelaysManager singleton with a delay argument of 1, a report of Canceled with activity Other.
 * The caller's callback gets the result before EventShareComplited does. Callers therefore always
 * receive a cancel, never a success or a failure.
 */
using System;
using UnityEngine;

public class NullGeneralShareService: IGeneralShareService
{
    public event Action<ShareResultType, ShateActivityType> EventShareComplited;
    /// <summary>
    /// The image is not read; the result is the same Canceled and Other pair whatever is passed in.
    /// </summary>
    public void ShareImage(Texture2D image, Action<ShareResultType, ShateActivityType> callback = null)
    {
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            callback.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
            EventShareComplited.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
        }, 1);
    }

    public void ShareText(string text, Action<ShareResultType, ShateActivityType> callback = null)
    {
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            callback.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
            EventShareComplited.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
        }, 1);
    }

    /// <summary>
    /// The url is never opened or checked, so an empty or malformed url gets the same cancel
    /// report.
    /// </summary>
    public void ShareUrl(string url, Action<ShareResultType, ShateActivityType> callback = null)
    {
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            callback.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
            EventShareComplited.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
        }, 1);
    }

    public void ShareTextAndUrlWithImage(string text, string url, Texture2D image, Action<ShareResultType, ShateActivityType> callback = null)
    {
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            callback.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
            EventShareComplited.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
        }, 1);
    }

    /// <summary>
    /// No screenshot is taken; the cancel is reported the same way as in the other methods.
    /// </summary>
    public void ShareTextAndUrlWithScreenshot(string text, string url, Action<ShareResultType, ShateActivityType> callback = null)
    {
        SingletonGameObject<DelaysManager>.Instance.ScheduleAction(() =>
        {
            callback.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
            EventShareComplited.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
        }, 1);
    }
}
