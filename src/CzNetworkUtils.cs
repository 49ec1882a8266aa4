using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class CzNetworkUtils
{
  private const string pingAddress = "8.8.8.8";
  private const float waitingTime = 10f;

  /// <summary>
  /// Load image from internet.
  /// </summary>
  public static IEnumerator FetchImageAtUrl(string url, Action<Texture2D, string> callback)
  {
    // The coroutine waits on the request; the callback always runs once, with null and an empty
    // string on error, and the request is disposed after it.
    WWW www = new WWW(url);
    yield return www;

    if (!string.IsNullOrEmpty(www.error))
    {
      Assert.Log("Error attempting to load image: " + www.error);
      callback.SafeInvoke(null, string.Empty);
    }
    else
    {
      callback.SafeInvoke(www.texture, url);
    }
    www.Dispose();
  }

  /// <summary>
  /// Check internet connection.
  /// </summary>
  /// <param name="callback">Result of check.</param>
  public static IEnumerator CheckInternetConnectionWithPing(Action<bool> callback )
  {
    // Reachability only reports whether a network is selected, so a ping follows to confirm actual
    // access.
    if (Application.internetReachability == NetworkReachability.NotReachable)
    {
      Debug.Log( "Not reachable" );
      callback.SafeInvoke(false);
      yield break;
    }

    Ping ping = new Ping(pingAddress);
    var pingStartTime = DateTime.Now;
    float currentPingTime = 0.0f;

    // Skips a frame before polling so the ping has a chance to start.
    yield return null;

    // Gives up after ten seconds; an unfinished ping reports a time of -1, which counts as no
    // connection.
    while( !ping.isDone && currentPingTime < waitingTime )
    {
      currentPingTime = (float)(DateTime.Now - pingStartTime).TotalSeconds;
      yield return null;
    }

    callback.SafeInvoke(ping.time != -1);
    ping.DestroyPing();
  }
}
