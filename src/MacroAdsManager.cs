using System;
using Ads;
using UnityEngine;

/// <summary>
/// Shows the ad network's rewarded videos and interstitials. It lives on a persistent object of
/// the first scene. A return from a pause shows an interstitial, unless noAdAfterOnPause asks to
/// skip that one return.
/// </summary>
public class MacroAdsManager : MonoBehaviour
{
    public static MacroAdsManager Instance;

    public bool noAdAfterOnPause;

    // The callers of the rewarded video on screen; null while none is showing.
    Action rewardedComplete;
    Action rewardedIncomplete;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// One rewarded video at a time: a request while one is on screen gets no answer, and its
    /// caller's own timeout frees it.
    /// </summary>
    public void ShowRewarded(Action onComplete, Action onIncomplete)
    {
        if (rewardedComplete != null)
        {
            Debug.Log("A rewarded video is already showing");
            return;
        }
        rewardedComplete = onComplete;
        rewardedIncomplete = onIncomplete;
        AdNetwork.ShowRewarded(RewardedFinished);
    }

    void RewardedFinished(bool watched)
    {
        Action answer = watched ? rewardedComplete : rewardedIncomplete;
        rewardedComplete = null;
        rewardedIncomplete = null;
        answer();
    }

    public void ShowInterstitial()
    {
        AdNetwork.ShowInterstitial();
    }

    public void ShowInterstitialOnStart()
    {
        if (!DataSaveManager.AdsOff)
        {
            ShowInterstitial();
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            return;
        }
        if (noAdAfterOnPause)
        {
            noAdAfterOnPause = false;
        }
        else
        {
            ShowInterstitialOnStart();
        }
    }
}
