/*
 * Runs the home menu. Every window's state is kept in current_status, and the Escape key triggers
 * a back action chosen by that status. The status is set directly by the Open* methods and
 * ChangeIconSize, or re-derived by CheckStatus from which AllWindows entry is active, so the order
 * of AllWindows must match the indices used throughout. The class also swaps the game-mode button
 * between campaign and online, scales the bottom icons, closes windows with a timed close
 * animation, reopens the online panel after a match via a PlayerPrefs flag, and runs daily
 * roulette, rate and remove-ads checks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook.Unity;
using Firebase.Analytics;
using System;
using UnityEngine.SceneManagement;

public class AnimatorControler : MonoBehaviour {

    #region Variables
    /// <summary>
    /// The first four values line up with bottom icon indices because ChangeIconSize casts the
    /// index straight to STATUS: 0 SHOP, 1 RULETA, 2 CUSTOMIZATION, 3 ONLINE.
    /// </summary>
    public enum STATUS { SHOP, RULETA, CUSTOMIZATION , ONLINE , SETTINGS, STATISTICS, CHECKPOINT
        , DETAILS, MATCHMAKING, FACEBOOK, FRIENDPROFILE, MAIN, NONE, CHALLENGESELECT}
    
    
    //Last window that was active
    public string previousWindow;
    //Last GameMode for going back
    public string lastGameMode;
    //GameObjects containing all the windows
    public GameObject[] AllWindows;
    //The icons RectTransform that will be scaling
    public RectTransform[] ButtonIcons;
    //The GameMode Button that will be changed
    public Button GameModeButton;
    //The Livs button
    public GameObject LivsButton;
    //The Fb Button
    public GameObject FacebookButton;
    //The GameMode Button sprites
    public Sprite[] GameModeButtonSprites;
    //The last active button
    int lastButton;

    //Indicates the shop if must open or close
    bool shopOpen;
    /// <summary>
    /// True after returning from an online match. The next ChangeState restarts the CampaingWindow
    /// animation and clears it. Until then, ChangeStateEvent forces window 1 and disconnects
    /// Photon.
    /// </summary>
    bool _leftOnlineGame;
    #endregion Variables

    #region UI GameObjects
    public GameObject shop;
    public GameObject ruletaWindow;
    public GameObject customization;
    public GameObject settingsWindow;
    public GameObject exitWindow;

    public GameObject RateWwindow;
    public MultiplayerManagerV2 mpManager;
    /// <summary>
    /// Read by BackButtonAction to pick the back behaviour. While it is NONE, CheckStatus leaves it
    /// alone.
    /// </summary>
    STATUS current_status;

    public GameObject panelRemoveAds;

    public GameObject restorePurchase;

    //For rewarded vids
    bool _adShowing;
    public GameObject _adFeedback;
    #endregion UI GameObjects


    void Awake()
    {

        FirebaseAnalytics.SetCurrentScreen("Home", null);

        //Puts FPS into 30
        Application.targetFrameRate = 30;
        // The flag is reset to 0 so the return to the online panel happens once. levelsDone is
        // counted whenever the key exists, whether its value is 0 or 1.
        if (PlayerPrefs.HasKey("JustLeftGame"))
        {
            if(PlayerPrefs.GetInt("JustLeftGame") == 1)
            {
                _leftOnlineGame = true;
                PlayerPrefs.SetInt("JustLeftGame", 0);
                previousWindow = "Online";
                current_status = STATUS.ONLINE;
                // Offers ad removal after every third online game (3, 6, 9 …), never at 0, and
                // only while ads are still on.
                if(MultiplayerParams.Instance.localUser.GetTotalGames() % 3 == 0 &&
                    MultiplayerParams.Instance.localUser.GetTotalGames() != 0 && !DataSaveManager.AdsOff)
                {
                    panelRemoveAds.SetActive(true);
                }
            }
            else
            {
                current_status = STATUS.MAIN;
                _leftOnlineGame = false;
            }
            LevelScriptMenu.levelsDone++;
        }
        else
        {
            current_status = STATUS.MAIN;
            _leftOnlineGame = false;
        }
    }

    public void RateWindow()
    {
        DataSaveManager.daysToShowRate = 2;
        DataSaveManager.SaveData();

        MacroAdsManager.Instance.noAdAfterOnPause = true;
        Application.OpenURL("market://details?id=com.midevan.shootgoal");
        RateWwindow.SetActive(false);

    }

    internal void DetailsOpen()
    {
        current_status = STATUS.DETAILS;
    }

    internal void OpenMatchmaking()
    {
        current_status = STATUS.MATCHMAKING;
    }

    internal void OpenFacebook()
    {
        current_status = STATUS.FACEBOOK;
    }

    internal void SetNoneStatus()
    {
        current_status = STATUS.NONE;
    }

    void Update()
    {
        // In Unity the Android back button also reports as Escape.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButtonAction();
        }
    }

    public void ExitAnswer(bool exit)
    {
        if (exit)
        {
            // Progress is saved before the app quits.
            DataSaveManager.SaveData();

            Application.Quit();
        }
        else
        {
            exitWindow.SetActive(false);
        }
    }

    void CheckStatus()
    {
        // While the status is NONE, only the setter methods can change it. The loop does not
        // break, so if several windows are active the highest index wins. For example, with
        // windows 1 and 5 both active the status becomes STATISTICS. With none active, or with
        // indices above 9, the status stays as it was.
        if(current_status != STATUS.NONE)
        { 
            for (int i = 0; i < AllWindows.Length; i++)
            {
                if (AllWindows[i].activeInHierarchy)
                {
                    if (i == 0)
                    {
                        current_status = STATUS.MAIN;
                    }
                    else if (i == 1)
                    {
                        current_status = STATUS.ONLINE;
                    }
                    else if (i == 2)
                    {
                        current_status = STATUS.CUSTOMIZATION;
                    }
                    else if (i == 3)
                    {
                        current_status = STATUS.RULETA;
                    }
                    else if (i == 4)
                    {
                        current_status = STATUS.SHOP;
                    }
                    else if (i == 5)
                    {
                        current_status = STATUS.STATISTICS;
                    }
                    else if (i == 6)
                    {
                        current_status = STATUS.DETAILS;
                    }
                    else if (i == 7)
                    {
                        current_status = STATUS.CHECKPOINT;
                    }
                    else if (i == 8)
                    {
                        current_status = STATUS.FACEBOOK;
                    }
                    else if(i == 9)
                    {
                        current_status = STATUS.FRIENDPROFILE;
                    }
                }
            }
        }
    }

    public void OpenStatistics()
    {
        current_status = STATUS.STATISTICS;
    }

    public void OpenSettings()
    {
        current_status = STATUS.SETTINGS;
    }

    public void OpenCheckPoint()
    {
        current_status = STATUS.CHECKPOINT;
    }

    public void OpenFriendProfile()
    {
        current_status = STATUS.FRIENDPROFILE;
    }

    public void OpenChallenge()
    {
        current_status = STATUS.CHALLENGESELECT;
    }

    void BackButtonAction()
    {
        Debug.Log(current_status);
        switch (current_status)
        {
            case STATUS.MAIN:
                exitWindow.SetActive(true);
                break;
            case STATUS.SHOP:
                CloseWindow(shop);
                break;
            case STATUS.RULETA:
                // The roulette closes only while its first child is hidden. Start shows that child
                // on a new day.
                if(!AllWindows[3].transform.GetChild(0).gameObject.activeInHierarchy)
                {
                    CloseRuleta(ruletaWindow);
                }
                
                break;
            case STATUS.CUSTOMIZATION:
                
                // Returns to the last game-mode panel. Index 20 matches no icon, so every icon
                // goes back to normal size.
                ChangeState(lastGameMode);
                ChangeIconSize(20);
                customization.SetActive(false);
                break;
            case STATUS.SETTINGS:
                settingsWindow.SetActive(false);
                break;
            case STATUS.ONLINE:
                // Simulates a click so whatever listener ChangeOnlineButton last set does the
                // panel switch.
                GameModeButton.onClick.Invoke();
                GameObject.Find("UIScripts").GetComponent<FriendUI>().ReturnFromOnline();
                break;
            case STATUS.STATISTICS:
                CloseWindow(AllWindows[5]);
                break;
            case STATUS.DETAILS:
                CloseWindow(AllWindows[6]);
                break;
            case STATUS.CHECKPOINT:
                CloseWindow(AllWindows[7]);
                break;
            case STATUS.MATCHMAKING:
                // Once an opponent has been found, back does nothing here.
                if(!PhotonConnection.Instance.UserFoundOpp())
                {
                    mpManager.CancelSearchOpponent();
                }
                break;
            case STATUS.FACEBOOK:
                CloseWindow(AllWindows[8]);
                mpManager.ExitFriendList();
                break;
            case STATUS.FRIENDPROFILE:
                CloseWindow(AllWindows[9]);
                mpManager.ExitFriendProfileView();
                break;
            case STATUS.CHALLENGESELECT:
                mpManager.CancelChallenge();
                break;
            default:
                break;
        }
        // Re-derives the status from active windows. Windows closed with CloseWindow stay active
        // for 0.4 s, so their coroutine checks again.
        CheckStatus();
    }

	// Use this for initialization
	IEnumerator Start () {

        // Waits 0.5 s before the daily checks. The day count since 1 January of year 1 is compared
        // with lastDay, so the same day of another month is a new day.
        yield return new WaitForSeconds(0.5f);

        int currDay = (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerDay);
        if(currDay != DataSaveManager.lastDay)
        {
            LevelScriptMenu.Called = true;
            // On a new day the roulette window opens with child 0 shown and child 1 hidden, and
            // CheckStatus turns this into RULETA.
            AllWindows[3].SetActive(true);
            AllWindows[3].transform.GetChild(0).gameObject.SetActive(true);
            AllWindows[3].transform.GetChild(1).gameObject.SetActive(false);
            CheckStatus();
            DataSaveManager.lastDay = currDay;
            // Counts down once per new day and stops at 0, which is the value CheckShowRate waits
            // for.
            if(DataSaveManager.daysToShowRate > 0)
            {
                DataSaveManager.daysToShowRate--;
            }
            DataSaveManager.SaveData();
        }

        //remove ads offer
        if (DataSaveManager.completedlevels != 0 && DataSaveManager.completedlevels % 4 == 0 && !DataSaveManager.AdsOff && LevelScriptMenu.LastLevelPassed > 0)
        {
            panelRemoveAds.SetActive(true);
        }
        else if(DataSaveManager.completedlevels == 1 && LevelScriptMenu.LastLevelPassed > 0 && !DataSaveManager.AdsOff)
        {
            panelRemoveAds.SetActive(true);
        }
    }

    /// <summary>
    /// Shows or Hides Modes Panels (Campaign or online)
    /// </summary>
    /// <param name="WindowName">Desired Panel to display</param>
    public void ChangeState(string WindowName)
    {
        // Ignored while a level animation runs. WindowName names an Animator bool. Clearing the
        // previous bool keeps only one true, and nothing happens if the requested bool is already
        // true.
        if (LevelScriptMenu.animating)
        {
            return;
        }
        LevelScriptMenu.Called = true;
        Animator anim = GetComponent<Animator>();
        if (!anim.GetBool(WindowName))
        {
            if (previousWindow != string.Empty)
            {
                anim.SetBool(previousWindow, false);
            }

            anim.SetBool(WindowName, true);

            if (_leftOnlineGame)
            {
                Debug.Log("ASDASDSA");
                _leftOnlineGame = false;
                // Once, after leaving an online match, the CampaingWindow state is forced to
                // restart from its beginning.
                anim.Play("CampaingWindow", -1, 0);
            }
            previousWindow = WindowName;
        }
    }
    /// <summary>
    /// Changes State But with a integer Parameter that handles AllWindows Gameobjects
    /// </summary>
    /// <param name="ActiveObject">Desired Window index to Activate</param>
    public void ChangeStateEvent(int ActiveObject)
    {
        if (_leftOnlineGame)
        {
            // Any requested index is replaced by 1 while the flag is set. The flag is not cleared
            // here, so this repeats until ChangeState clears it.
            ActiveObject = 1;
            PhotonNetwork.Disconnect();
        }
        for (int i = 0; i < AllWindows.Length; i++)
        {
            // Every window is hidden first so only the requested one stays active. ActiveObject
            // must be a valid index.
            AllWindows[i].SetActive(false);
        }
        AllWindows[ActiveObject].SetActive(true);
        
    }
    /// <summary>
    /// Scales Bottom Buttons on click
    /// </summary>
    /// <param name="Icon">Index of the Button clicked</param>
    public void ChangeIconSize(int Icon)
    {
        if (LevelScriptMenu.animating)
        {
            return;
        }
        for (int i = 0; i < ButtonIcons.Length; i++)
        {
            // Every other icon returns to scale 1 at the origin, and its highlight (the first
            // child of its parent) is hidden.
            if (i != Icon)
            {
                ButtonIcons[i].localScale = new Vector3(1f, 1f, 1f);
                ButtonIcons[i].anchoredPosition = new Vector2(0, 0);
                ButtonIcons[i].parent.GetChild(0).GetComponent<Image>().enabled = false;
            }
            else
            {
                // Icon 2, the game-mode button, is never enlarged or highlighted.
                if(Icon != 2)
                {
                    ButtonIcons[i].localScale = new Vector3(1.2f, 1.2f, 1.2f);
                    ButtonIcons[i].parent.GetChild(0).GetComponent<Image>().enabled = true;
                }
            }
        }

        if(Icon == 0)
        {
            shop.SetActive(true);
            restorePurchase.SetActive(false);
        }
        else if(Icon == 1)
        {
            ruletaWindow.SetActive(true);
        }
        // The cast maps the index to a status. Index 20 gives an undefined value that
        // BackButtonAction's default ignores. While ONLINE, only icon 3 changes the status, and it
        // changes it to MAIN.
        if(current_status != STATUS.ONLINE)
        { 
            current_status = (STATUS)Icon;
        }
        else
        {
            if(Icon == 3)
            {
                current_status = STATUS.MAIN;
            }
        }
    }

    /// <summary>
    /// Changes the GameMode Button state and Function
    /// </summary>
    /// <param name="NextScene">Desired Game Mode</param>
    public void ChangeOnlineButton(string NextScene)
    {
        // Old listeners are removed so a click triggers only the one added below.
        GameModeButton.onClick.RemoveAllListeners();
        
        CheckStatus();
        Debug.Log(current_status);
        // NextScene is overwritten in both branches, so the argument has no effect. Outside online
        // mode the button gets sprite 1 and leads to "Online"; in online mode it gets sprite 0 and
        // leads to "Campaign".
        if (current_status != STATUS.ONLINE)
        {
            lastGameMode = "Campaign";
            ButtonIcons[2].GetComponent<Image>().sprite = GameModeButtonSprites[1];
            LivsButton.SetActive(true);
            FacebookButton.SetActive(false);
            current_status = STATUS.MAIN;
            NextScene = "Online";
        }
        else
        {
            lastGameMode = "Online";
            ButtonIcons[2].GetComponent<Image>().sprite = GameModeButtonSprites[0];
            LivsButton.SetActive(false);
            FacebookButton.SetActive(true);
            current_status = STATUS.ONLINE;
            NextScene = "Campaign";
        }

        GameModeButton.onClick.AddListener(() =>
        {
            ChangeState(NextScene);
        });

        Debug.Log("Changed to " + NextScene);

        // Can override the status just set if a window in AllWindows is active.
        CheckStatus();
    }

    public void CloseWindow(GameObject Window)
    {
        ChangeIconSize(20);
        // Needs an Animation component holding both "LevelWindowClose" and "LevelWindowAnim". The
        // close clip plays first, and the open clip is restored as the default only after the
        // wait.
        Window.GetComponent<Animation>().clip = Window.GetComponent<Animation>().GetClip("LevelWindowClose");
        Window.GetComponent<Animation>().Play();

        StartCoroutine(WaitForWindowToClose(Window));
    }

    IEnumerator WaitForWindowToClose(GameObject Window)
    {
        // 0.4 s is the time given to the close clip before the window is deactivated.
        yield return new WaitForSeconds(0.4f);
        Window.GetComponent<Animation>().clip = Window.GetComponent<Animation>().GetClip("LevelWindowAnim");
        Window.SetActive(false);
        CheckStatus();
    }

    public void ChangeToBackButton()
    {
        // Sprite 2 marks the button as a back button, and a click returns to lastGameMode.
        ButtonIcons[2].GetComponent<Image>().sprite = GameModeButtonSprites[2];
        GameModeButton.onClick.RemoveAllListeners();
        GameModeButton.onClick.AddListener(() =>
        {
            ChangeState(lastGameMode);
        });
    }

    public void CloseRuleta(GameObject Window)
    {
        ChangeIconSize(20);
        Window.GetComponent<Animation>().clip = Window.GetComponent<Animation>().GetClip("LevelWindowClose");
        Window.GetComponent<Animation>().Play();

        StartCoroutine(WaitForRuletaClose(Window));
    }

    /// <summary>
    /// Works like WaitForWindowToClose, but restores "RuletaSwitch" and pushes and saves user data
    /// before hiding. CanvasGroup alpha is reset to 1 for the next opening.
    /// </summary>
    IEnumerator WaitForRuletaClose(GameObject Window)
    {
        yield return new WaitForSeconds(0.4f);
        Window.GetComponent<Animation>().clip = Window.GetComponent<Animation>().GetClip("RuletaSwitch");
        PlayerDataUpdater.UpdateUserData();
        DataSaveManager.SaveData();
        Window.SetActive(false);
        Window.GetComponent<CanvasGroup>().alpha = 1;
        CheckStatus();
    }

    public void OnlineButtonAnim()
    {
        GameModeButton.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Shows Rate Window
    /// </summary>
    public void CheckShowRate()
    {
        // Shown only once the day countdown is 0 and at least three levels are passed. Setting the
        // countdown to 1 lets the next new day bring it back to 0, unless RateWindow has raised it
        // to 2.
        if (DataSaveManager.daysToShowRate > 0 || LevelScriptMenu.LastLevelPassed < 3)
        {
            return;
        }
        RateWwindow.SetActive(true);
        DataSaveManager.daysToShowRate = 1;

    }

    /// <summary>
    /// Closes all windows, returns to Main Menu
    /// </summary>
    public void CloseAllWindows()
    {
        foreach (GameObject item in AllWindows)
        {
            item.SetActive(false);
        }
        // The Facebook button is visible only in online mode (see ChangeOnlineButton), so the
        // online window is reopened; otherwise the main one is.
        if (FacebookButton.activeInHierarchy)
        {
            AllWindows[1].SetActive(true);
        }
        else
        {
            AllWindows[0].SetActive(true);
        }
        CheckStatus();
    }

    //When player requests Rewarded vid
    public void RewardedVideo()
    {
        // Blocks repeated requests until one of the two callbacks clears the flag.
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
        // Adds one life, then refreshes energy and the top panel.
        DataSaveManager.lives += 1;
        DataSaveManager.energy.UpdateEnergyFromManager();

        TopPannelInfo.UpdateLife();
        PlayerDataUpdater.UpdateUserEnergy();
        _adShowing = false;
        _adFeedback.SetActive(false);
    }

    void OnAdIncomplete()
    {
		_adFeedback.SetActive(false);
        _adShowing = false;
    }
}
