/*
 * A test panel for PlayFab calls. Its buttons log in, read the version and value of one fixed
 * statistic, set that statistic from a text field, fetch its leaderboard and change the player
 * name. Requests go through PlayFabHandler.Instance, and the answers come back through its static
 * events, each of which overwrites the playFabMessage text.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFabStructs;
using UnityEngine.UI;

public class PlayfabTestingUIHandler : MonoBehaviour
{
    public Text playFabState;
    public Text playFabMessage;
    public InputField valueInput;
    public InputField nameInput;

    // Use this for initialization
    void Start()    {
        
    }
    private void OnEnable()
    {
        // Handlers are added on enable and removed on disable, so a hidden panel receives no
        // results and the static events do not keep it referenced.
        PlayFabHandler.onLoginEvent += OnLoginEvent;
        PlayFabHandler.onGetVersions += OnGetVersionEvent;
        PlayFabHandler.onGetStatisticValue += OnGetStatisticValue;
        PlayFabHandler.onPlayerStatisticUpdated += OnUpdatedStatistic;

        PlayFabHandler.onGetLeaderboard += OnGetLeaderboard;        

        PlayFabHandler.onNameUpdated += OnNameUpdated;
    }

    private void OnDisable()
    {
        PlayFabHandler.onLoginEvent -= OnLoginEvent;
        PlayFabHandler.onGetVersions -= OnGetVersionEvent;
        PlayFabHandler.onGetStatisticValue -= OnGetStatisticValue;
        PlayFabHandler.onPlayerStatisticUpdated -= OnUpdatedStatistic;

        PlayFabHandler.onGetLeaderboard -= OnGetLeaderboard;        

        PlayFabHandler.onNameUpdated -= OnNameUpdated;
    }

    public void ButtonLogin()
    {
        PlayFabHandler.Instance.PlayFabLogin(string.Empty);
    }

    public void GetVersionButton()
    {
        PlayFabHandler.Instance.GetStatisticVersion("Ganancias semanales");
    }
    public void GetValueButton()
    {
        PlayFabHandler.Instance.GetPlayerStatisticValue("Ganancias semanales");
    }
    public void UpdatePlayerStatistic()
    {
        // int.Parse throws on empty or non-numeric text, so the field must hold a whole number
        // before the request is sent.
        PlayFabHandler.Instance.UpdatePlayerStatistic("Ganancias semanales", int.Parse(valueInput.text));
    }
    public void GetLeaderboardButton()
    {
        PlayFabHandler.Instance.GetLeaderboard("Ganancias semanales");
    }
    public void UpdateName()
    {
        string newName = nameInput.text;
        PlayFabHandler.Instance.UpdatePlayerName(newName);
    }

    void OnUpdatedStatistic(bool value)
    {
        if (value)
        {
            playFabMessage.text = "VALUE UPDATED!";
        }
        else
        {
            playFabMessage.text = "There was an error updating value.";
        }
    }
    void OnLoginEvent(string message, bool success)
    {
        // A failed login leaves the last message on screen.
        if (success)
        {
            playFabMessage.text = message;
        }
    }

    void OnGetVersionEvent(uint version)
    {
        playFabMessage.text = "VERSION: " + version.ToString();
    }
    void OnGetStatisticValue(int value)
    {
        playFabMessage.text = "Statistic Value: " + value.ToString();
    }

    void OnGetLeaderboard(List<LeaderboardInfo> leaderboard)
    {
        playFabMessage.text = "LEADERBOARD: \n";
        // Each entry adds its multi-line ToString block, so an empty leaderboard shows only the
        // heading.
        for (int i = 0; i < leaderboard.Count; i++)
        {
            playFabMessage.text += leaderboard[i].ToString() + "\n";
        }
    }
    void OnNameUpdated(string newName)
    {
        playFabMessage.text = "New name: " + newName;
    }

}
