/*
 * Panel for an offer. On wake it shows a price from ShopScript, and Show opens it with only its
 * first child visible. Completing a rewarded ad adds one life, saves, refreshes the energy and
 * life displays, and hides the panel. ShowInterstitial only hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Carrusel : MonoBehaviour {

    bool _adShowing;
    public GameObject _adFeedback;

    void Awake()
    {
        _adShowing = false;

        precioOferta.text = ShopScript.GetPrecioOferta();
    }

    public void Show()
    {
        // All children are hidden first so child 0 is the only one shown.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowInterstitial()
    {
        Hide();
    }

    //When player requests Rewarded vid
    public void RewardedVideo()
    {
        // Prevents a second ad request until a callback resets the flag.
        if (_adShowing)
        {
            return;
        }

        _adShowing = true;
        _adFeedback.SetActive(true);

        MacroAdsManager.Instance.ShowRewarded(OnAdComplete, OnAdIncomplete);
    }

    void OnAdComplete()
    {
        DataSaveManager.lives += 1;
        DataSaveManager.energy.UpdateEnergyFromManager();
        DataSaveManager.SaveData();

        TopPannelInfo.UpdateLife();
        PlayerDataUpdater.UpdateUserEnergy();
        _adShowing = false;
        _adFeedback.SetActive(false);
        Hide();
    }

    void OnAdIncomplete()
    {
        Debug.Log("Heyzap Incomplete");
        _adFeedback.SetActive(false);
        _adShowing = false;
    }

    public Text precioOferta;
}
