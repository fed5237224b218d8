/*
 * Compares the local save with save data held by a second cloud account, then keeps one side and
 * relinks Facebook. Activate subscribes to two static PlayFabHandler events and shows a warning.
 * Cloud data arrives either as JSON strings in OtherAccountDataReceived or already parsed through
 * SetPlayFabData, and either path fills the side-by-side panels. ContinueCompare shows those
 * panels, or a loading state if the data has not arrived yet. SelectLocal or SelectCloud records
 * the choice and asks for confirmation, and ApplyChanges writes the chosen side and relinks;
 * FacebookAccountLinked then closes the popups and fires the stored callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AccountConflictComparer : MonoBehaviour
{
    [SerializeField] private GameObject warningPopUp;
    [SerializeField] private GameObject comparePopUp;
    [SerializeField] private GameObject loadingCompareAccounts;
    [SerializeField] private GameObject localInfo;
    [SerializeField] private GameObject cloudInfo;
    [SerializeField] private GameObject noAdsLocal;
    [SerializeField] private GameObject noAdsCloud;
    [SerializeField] private GameObject warningErasePopUp;
    [SerializeField] private GameObject separador;
    [SerializeField] private Text loadingCompareText;
    [SerializeField] private Text localProgress;
    [SerializeField] private Text cloudProgress;
    [SerializeField] private Text localCoins;
    [SerializeField] private Text cloudCoins;
    [SerializeField] private Text localLevel;
    [SerializeField] private Text cloudLevel;
    [SerializeField] private Text localGear;
    [SerializeField] private Text cloudGear;

    /// <summary>
    /// Each Activate adds its callback here; FacebookAccountLinked invokes the callbacks at most
    /// once and then clears them.
    /// </summary>
    private event LinkingEventDelegate onLinkingDone;

    /// <summary>
    /// Set once cloud data is held; ContinueCompare reads it to choose between the loading view and
    /// the comparison view.
    /// </summary>
    private bool _accountLoaded = false;
    
    /// <summary>
    /// Cloud-side save sections. FillInfo and ApplyChanges dereference all four, so they must be
    /// set before either runs.
    /// </summary>
    private PlayFabData data;
    private PlayFabGear gear;
    private PlayFabLevels levels;
    private PlayFabEnergy energy;

    /// <summary>
    /// True keeps the local save and false takes the cloud save; ApplyChanges reads it after one of
    /// the Select buttons has run.
    /// </summary>
    private bool localSelected = false;

    /// <summary>
    /// Resets _accountLoaded so a comparison from an earlier run is not shown before new data
    /// arrives.
    /// </summary>
    public void Activate (LinkingEventDelegate callback) {
        onLinkingDone += callback;
        PlayFabHandler.onPlayerDataReceived += OtherAccountDataReceived;
        PlayFabHandler.onFacebookAccountLinked += FacebookAccountLinked;
        warningPopUp.SetActive(true);
        _accountLoaded = false;
    }

    private void OtherAccountDataReceived (Dictionary<string, string> accountData) {
        // Unsubscribes before anything else, so only the first data response after Activate is
        // handled.
        PlayFabHandler.onPlayerDataReceived -= OtherAccountDataReceived;
        _accountLoaded = true;
        // The presence of the "Data" key is taken to mean a save exists. Without it, no comparison
        // is shown and the link goes ahead straight away with the current token.
        if (accountData.ContainsKey("Data")) {
            data = JsonUtility.FromJson<PlayFabData>(accountData["Data"]);
            gear = JsonUtility.FromJson<PlayFabGear>(accountData["Gear"]);
            levels = JsonUtility.FromJson<PlayFabLevels>(accountData["Levels"]);
            energy = JsonUtility.FromJson<PlayFabEnergy>(accountData["Energy"]);
            UpdateUI();
        } else {
            Debug.Log("No game Data was saved in this account, overwritting with current account");
            PlayFabHandler.Instance.LinkFacebook(FacebookManager.Instance.GetCurrentAccessToken(), true);
        }
    }

    /// <summary>
    /// Entry path for a caller that already holds parsed data. The panels are filled before the
    /// warning opens, so ContinueCompare goes straight to the comparison.
    /// </summary>
    internal void SetPlayFabData (PlayFabData data, PlayFabGear gear, PlayFabLevels levels, PlayFabEnergy energy) {
        this.data = data;
        this.gear = gear;
        this.levels = levels;
        this.energy = energy;
        FillInfo();
        warningPopUp.SetActive(true);
        _accountLoaded = true;
    }

    /// <summary>
    /// Counts shown are sizes rather than values: local gear is the sum of three lists (3 uniforms
    /// + 2 boots + 1 ball shows 6), and progress is the number of BestPerLevel entries.
    /// </summary>
    void FillInfo () {
        UserData localData = MultiplayerParams.Instance.localUser;
        localCoins.text = localData.coin.ToString();
        cloudCoins.text = data.coin.ToString();
        localGear.text = (DataSaveManager.uniformsUnlocked.Count + DataSaveManager.bootsUnlocked.Count + DataSaveManager.ballsUnlocked.Count).ToString();
        cloudGear.text = gear.GetTotalGearUnlocked().ToString();
        localProgress.text = DataSaveManager.BestPerLevel.Count.ToString();
        cloudProgress.text = levels.BestPerLevel.Count.ToString();
        localLevel.text = "Level " + localData.level;
        cloudLevel.text = "Level " + data.level;
        if (DataSaveManager.AdsOff) {
            noAdsLocal.SetActive(true);
        } else {
            noAdsLocal.SetActive(false);
        }
        // The cloud flag is numeric, so any nonzero value counts as ads removed.
        if (data.adsOff != 0) {
            noAdsCloud.SetActive(true);
        } else {
            noAdsCloud.SetActive(false);
        }
        localInfo.SetActive(true);
        cloudInfo.SetActive(true);
        separador.SetActive(true);
    }

    /// <summary>
    /// Hides the loading indicators that ContinueCompare shows when it opens before the data has
    /// arrived.
    /// </summary>
    void UpdateUI () {
        loadingCompareAccounts.SetActive(false);
        loadingCompareText.gameObject.SetActive(false);
        FillInfo();
    }

    public void ContinueCompare () {
        warningPopUp.SetActive(false);
        if (!_accountLoaded) {
            loadingCompareAccounts.SetActive (true);
            loadingCompareText.gameObject.SetActive(true);
            localInfo.SetActive(false);
            cloudInfo.SetActive(false);
        } else {
            loadingCompareAccounts.SetActive (false);
            loadingCompareText.gameObject.SetActive(false);
            localInfo.SetActive (true);
            separador.SetActive (true);
            cloudInfo.SetActive (true);
        }
        comparePopUp.SetActive(true);
    }

    public void SelectLocal () {
        localSelected = true;
        warningErasePopUp.SetActive(true);
    }

    public void SelectCloud () {
        localSelected = false;
        warningErasePopUp.SetActive(true);
    }

    public void CancelSelection () {
        warningErasePopUp.SetActive(false);
    }

    /// <summary>
    /// Hides the panels and shows "Applying changes..." so the choice cannot be made twice while
    /// the work runs.
    /// </summary>
    public void ApplyChanges (bool facebookLinked = true) {
        localInfo.SetActive(false);
        cloudInfo.SetActive(false);
        separador.SetActive(false);
        warningErasePopUp.SetActive(false);
        loadingCompareAccounts.SetActive(true);
        loadingCompareText.text = "Applying changes...";
        loadingCompareText.gameObject.SetActive(true);
        if (!localSelected) {
            // Taking the cloud side copies it into the local user and DataSaveManager and saves.
            // The name comes from Facebook, not from the cloud data.
            UserData playfabData = new UserData(data);
            playfabData.name = FacebookManager.Instance.GetFBName();
            MultiplayerParams.Instance.SetUser(playfabData);
            DataSaveManager.lives = energy.energy.energy; 
            DataSaveManager.maxLives = energy.energy.maxEnergy;
            DataSaveManager.energy = energy.energy.ToEnergyManager();
            DataSaveManager.AdsOff = data.adsOff != 0;
            // New lists are built so that later local edits do not change the deserialized levels
            // and gear objects.
            DataSaveManager.BestPerLevel = new List<int>(levels.BestPerLevel);
            // Gear lists are indexed by the Gear.TYPE value cast to int.
            DataSaveManager.uniformsUnlocked = new List<int>(gear.unlockedGear[(int)Gear.TYPE.UNIFORM].unlockedGear);
            DataSaveManager.bootsUnlocked = new List<int>(gear.unlockedGear[(int)Gear.TYPE.BOOTS].unlockedGear);
            DataSaveManager.ballsUnlocked = new List<int>(gear.unlockedGear[(int)Gear.TYPE.BALL].unlockedGear);
            DataSaveManager.SaveData();
        } else {
            PlayFabHandler.Instance.FullPlayerUpdate();
        }
        // When linked, completion comes back through FacebookAccountLinked. Otherwise the popup
        // closes here and LoadHome runs on the "Initializer" object's GameInitializer.
        if (facebookLinked) {
            PlayFabHandler.Instance.LinkFacebook(FacebookManager.Instance.GetCurrentAccessToken(), true);
        } else {
            comparePopUp.SetActive(false);
            StartCoroutine(GameObject.Find("Initializer").GetComponent<GameInitializer>().LoadHome());
        }
        MacroAdsManager.Instance.ShowInterstitialOnStart();
    } 

    /// <summary>
    /// Unsubscribes and clears onLinkingDone so callbacks from this link run once and a later
    /// Activate starts fresh. A failed link pushes nothing and keeps onLinkingDone; the Activate
    /// that the failure brings subscribes again.
    /// </summary>
    void FacebookAccountLinked (bool valid) {
        if (!valid) {
            PlayFabHandler.onFacebookAccountLinked -= FacebookAccountLinked;
            return;
        }
        comparePopUp.SetActive(false);
        warningPopUp.SetActive(false);
        loadingCompareAccounts.SetActive(false);
        PlayFabHandler.onFacebookAccountLinked -= FacebookAccountLinked;
        PlayFabHandler.Instance.FullPlayerUpdate();
        if (onLinkingDone != null) {
            onLinkingDone();
        }
        onLinkingDone = null;
    }

    /// <summary>
    /// The events are static, so the handlers are removed here to stop PlayFabHandler from calling
    /// into a destroyed object.
    /// </summary>
    void OnDestroy () {
        PlayFabHandler.onPlayerDataReceived -= OtherAccountDataReceived;
        PlayFabHandler.onFacebookAccountLinked -= FacebookAccountLinked;
    }
}
