/*
 * Shows Unity Ads videos and rewards the player. ShowAd stores the caller's success action and
 * shows the ad only if its zone is ready, and the result handler runs that action only when the ad
 * finishes. A skipped or failed ad only logs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
  private Action successCallback = () => { };

  public bool IsReady(string zone = "rewardedVideo")
  {
    return Advertisement.IsReady(zone);
  }

  public void ShowAd(Action onSuccess = null, string zone = "rewardedVideo")
  {
    if (string.Equals(zone, string.Empty))
    {
      zone = null;
    }

    var options = new ShowOptions { resultCallback = AdCallbackHandler };

    // The callback is replaced even when no ad is ready, so a null onSuccess clears an earlier
    // one; the ?. in the handler allows for that.
    successCallback = onSuccess;
    if (Advertisement.IsReady(zone))
    {
      Advertisement.Show(zone, options);
    }
  }

  void AdCallbackHandler(ShowResult result)
  {
    switch (result)
    {
      case ShowResult.Finished:
        Debug.Log("Ad Finished. Rewarding player...");
        successCallback?.Invoke();
        break;
      case ShowResult.Skipped:
        Debug.Log("Ad skipped. Son, I am dissapointed in you");
        break;
      case ShowResult.Failed:
        Debug.Log("I swear this has never happened to me before");
        break;
    }
  }

  IEnumerator WaitForAd()
  {
    // Freezes game time while an ad shows, then restores the earlier scale, not 1.
    float currentTimeScale = Time.timeScale;
    Time.timeScale = 0f;

    yield return null;

    while (Advertisement.isShowing)
    {
      yield return null;
    }

    Time.timeScale = currentTimeScale;
  }
}
