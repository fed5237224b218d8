/*
 * Shows rewarded and interstitial ads from UI calls. While a rewarded ad is pending, the button is
 * locked and a feedback object is shown. Either ad callback or a 15-second timeout in Update
 * releases the lock, and a completed ad grants 500 coins and refreshes the coin display and user
 * data.
 */
using UnityEngine;

public class AdsShower : MonoBehaviour
{
    //initialized once at app run
    public static bool initialized = false;

    public GameObject rewardedButtonFeedback;
    private bool _rewardedClicked;
    private float rewardedTime;

    private void Start()
    {
        _rewardedClicked = false;
        if (!initialized)
        {
            initialized = true;
        }
    }

    public void ShowVideo()
    {
        // Repeat clicks are ignored until a callback or the timeout clears the flag.
        if (_rewardedClicked) return;

        _rewardedClicked = true;
        rewardedTime = Time.time;
        rewardedButtonFeedback.SetActive(true);
        MacroAdsManager.Instance.ShowRewarded(OnAdComplete, OnAdIncomplete);
    }

    void OnAdComplete()
    {
        Debug.Log("Give moneys");
        MultiplayerParams.Instance.ModifyUserCoins(500);
        TopPannelInfo.UpdateCoins();
        PlayerDataUpdater.UpdateUserData();
        rewardedButtonFeedback.SetActive(false);
        _rewardedClicked = false;
    }

    void OnAdIncomplete()
    {
        rewardedButtonFeedback.SetActive(false);
        _rewardedClicked = false;
    }

    public void ShowInterstitial()
    {
        // Interstitials are skipped while the saved ads-off flag is set.
        if (DataSaveManager.AdsOff == false)
            MacroAdsManager.Instance.ShowInterstitial();
    }

    private void Update()
    {
        // For a click at 10s, the first frame at or after 25s releases the lock.
        if (_rewardedClicked && (Time.time - rewardedTime) >= 15f)
        {
            Debug.Log("rewarded time out");
            _rewardedClicked = false;
            rewardedButtonFeedback.SetActive(false);
        }
    }
}
