/*
 * Starts native shares through CZShare and turns the share view's static events into a result for
 * the caller. Each Share method stores its callback in one field, which replaces any earlier
 * callback, and then hands the content over as text, a URL or PNG bytes. The three event handlers
 * map the platform's reply to a ShareResultType and an activity type. They report it both to the
 * stored callback and to EventShareComplited subscribers. The callback field is not cleared after
 * a result, so it stays until the next Share call replaces it.
 */
using System;
using UnityEngine;
using CZPlugins;

public class CzGeneralShareService : IGeneralShareService {

    public event Action<ShareResultType, ShateActivityType> EventShareComplited;

    /// <summary>
    /// Only the latest call's callback is kept, so if a second share starts before the first one
    /// reports, the first caller's callback is replaced.
    /// </summary>
    private Action<ShareResultType, ShateActivityType> _shareCallback;

    public CzGeneralShareService() {
        CZShareMonoBehaviour.EventGeneralShareViewWasHided += OnGeneralShareViewWasHided;
        CZShareMonoBehaviour.EventActivityWasCompleted += OnActivityWasCompleted;
        CZShareMonoBehaviour.EventActivityWasDeclined += OnActivityWasDeclined;
    }

    public void ShareImage(Texture2D image, Action<ShareResultType, ShateActivityType> callback = null) {
        _shareCallback = callback;
        CZShare.ShareImage(image.EncodeToPNG());
    }

    public void ShareText(string text, Action<ShareResultType, ShateActivityType> callback = null) {
        _shareCallback = callback;
        CZShare.ShareText(text);
    }

    public void ShareUrl(string url, Action<ShareResultType, ShateActivityType> callback = null) {
        _shareCallback = callback;
        CZShare.ShareUrl(url);
    }

    public void ShareTextAndUrlWithImage(string text, string url, Texture2D image, Action<ShareResultType, ShateActivityType> callback = null) {
        _shareCallback = callback;
        CZShare.ShareWithBytes(text, image.EncodeToPNG(), url);
    }

    /// <summary>
    /// Shares at the full current screen size, using Screen.width by Screen.height.
    /// </summary>
    public void ShareTextAndUrlWithScreenshot(string text, string url, Action<ShareResultType, ShateActivityType> callback = null) {
        _shareCallback = callback;
        // The screenshot is taken in a coroutine run on EmbedObject.Instance. The share starts
        // only once the texture arrives, and this method returns before that.
        EmbedObject.Instance.StartCoroutine(CzUtils.MakeScreenshotAsync(Screen.width, Screen.height,
            texture => { CZShare.ShareWithBytes(text, texture.EncodeToPNG(), url); }));
    }

    private void OnActivityWasCompleted(string activity) {
        var currentActivity = GetActivityTypeByString(activity);
        _shareCallback.SafeInvoke(ShareResultType.Successfull, currentActivity);
        EventShareComplited.SafeInvoke(ShareResultType.Successfull, currentActivity);
    }

    private void OnActivityWasDeclined(string activity) {
        var currentActivity = GetActivityTypeByString(activity);
        _shareCallback.SafeInvoke(ShareResultType.CanceledFromView, currentActivity);
        EventShareComplited.SafeInvoke(ShareResultType.CanceledFromView, currentActivity);
    }

    /// <summary>
    /// A hidden view carries no activity name, so it reports the Canceled result with Other.
    /// </summary>
    private void OnGeneralShareViewWasHided() {
        _shareCallback.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
        EventShareComplited.SafeInvoke(ShareResultType.Canceled, ShateActivityType.Other);
    }

    /// <summary>
    /// Matches by lower-cased substring. For example, "PostToTwitter" gives Twitter. A string
    /// containing both names gives Facebook, because that check runs first. Anything else gives
    /// Other.
    /// </summary>
    private ShateActivityType GetActivityTypeByString(string activity) {
        var result = ShateActivityType.Other;
        if (activity.ToLower().Contains("facebook")) {
            result = ShateActivityType.Facebook;
        }
        else if (activity.ToLower().Contains("twitter")) {
            result = ShateActivityType.Twitter;
        }

        return result;
    }
}
