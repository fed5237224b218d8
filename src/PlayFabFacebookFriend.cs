/*
 * Tracks one friend linked through PlayFab and Facebook: online state, last login, an open
 * challenge lobby with its mode, a profile picture and a coin count. Setters push changes into the
 * attached FriendPanel when one is set, and storing a non-empty lobby raises a challenge
 * notification. TryJoinGame uses the stored lobby to start a friend match through PlayFabHandler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayFabFacebookFriend
{    
    public string playFabID;
    public string facebookID;
    public string playerName;
    bool isOnline;
    DateTime lastLogin;
    string lobbyID;
    FriendPanel ui;
    float lastUpdated;
    string pictureURL;
    Texture2D pic;
    /// <summary>
    /// -1 means not loaded yet or failed to load; LoadingCoins and SetCoins(-1) put it back there,
    /// and CoinsLoaded tests for it.
    /// </summary>
    int coins;
    int modeChallenged;
    

    public PlayFabFacebookFriend(string id, string facebookId,  string playerName)
    {
        playFabID = id;
        facebookID = facebookId;
        this.playerName = playerName;        
        isOnline = false;
        lobbyID = string.Empty;
        lastUpdated = 0;
        coins = -1;
        modeChallenged = 0;
    }

    ~PlayFabFacebookFriend() { }

    public void SetState(bool state)
    {
        isOnline = state;
        if (ui != null)
        {
            ui.UpdateOnlineStatus(isOnline);
        }
    }

    public void SetLogin(DateTime login)
    {
        this.lastLogin = login;
    }

    public void SetUI(FriendPanel ui)
    {
        this.ui = ui;
    }

    internal void LoadingCoins()
    {
        coins = -1;
    }

    public void TryJoinGame()
    {
        // The lobby starts as string.Empty and ResetState restores that, so empty means there is
        // no challenge to accept.
        if(lobbyID != string.Empty)
        {
            PlayFabHandler.Instance.matchmaker.SetMatchType(MATCHTYPES.FRIEND);
            PlayFabHandler.Instance.JoinFriendGame(playFabID, lobbyID);
        }
        else
        {
            Debug.Log("LobbyID not defined");
        }        
    }

    internal DateTime GetLastLogin()
    {
        return lastLogin;
    }

    public string GetLobby()
    {
        return lobbyID;
    }

    public bool IsOnline()
    {
        return isOnline;
    }

    public override string ToString()
    {
        return "friend " + playFabID + " name " + playerName + " facebook: " + facebookID;
    }

    internal void SetLobby(string lobbyId, int mode)
    {
        lobbyID = lobbyId;
        modeChallenged = mode;
        // Only a real lobby raises the notification; clearing it with an empty id just updates the
        // panel's join state.
        if(lobbyID != string.Empty)
        {
            GameObject.Find("UIScripts").GetComponent<FriendUI>().ShowChallengeNotification(this);
        }
        if(ui != null)
        {
            ui.UpdateJoin(lobbyId != string.Empty);
        }
        
    }

    void FriendDataReceived(Dictionary<string, string> data)
    {
        lastUpdated = Time.realtimeSinceStartup;
        if (data.ContainsKey("State"))
        {            
            // Online only when the value is exactly the text "True"; a missing key also counts as
            // offline.
            isOnline = data["State"] == "True";
        }
        else
        {
            isOnline = false;
        }
        if (ui != null) { 
            ui.UpdateOnlineStatus(isOnline);
        }            
    }

    internal bool HasPicture()
    {
        return pic != null;
    }

    public void ResetState()
    {
        isOnline = false;
        SetLobby(string.Empty, 0);
    }

    internal void SetPictureURL(string url)
    {
        pictureURL = url;
    }

    internal void SetPic(Texture2D pic)
    {
        this.pic = pic;
    }

    internal IEnumerator DownloadPicture()
    {
        WWW www = new WWW(pictureURL);
        yield return www;
        // On a download error any earlier picture is kept.
        if(string.IsNullOrEmpty(www.error))
        {
            pic = www.texture;
            ui.SetPic(pic);
        }        
        www.Dispose();
    }

    internal Texture2D GetPic()
    {
        return pic;
    }

    internal void SetCoins(int amount)
    {
        this.coins = amount;
        if(amount == -1 && ui != null)
        {
            ui.FriendDataError();
        }
    }

    /// <summary>
    /// Coins must exceed the cost: 100 coins for a mode costing 100 gives false. While unloaded, -1
    /// fails for any cost of -1 or more.
    /// </summary>
    internal bool CanPlayMode(int modeCost)
    {
        return this.coins > modeCost;
    }

    internal bool CoinsLoaded()
    {
        return coins != -1;
    }

    internal int GetMode()
    {
        return modeChallenged;
    }
}
