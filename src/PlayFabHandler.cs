/*
 * Wraps the PlayFab client as one persistent Unity component that starts login, statistics,
 * leaderboard, title data, player data, Facebook linking, Photon token, friends and game-lobby
 * requests. Some requests go through PlayFabManager, and others go straight to PlayFabClientAPI or
 * to named cloud script functions. Most request methods set the shared _isBusy flag and record
 * their kind in CurrentRequest. The result and error callbacks clear that flag, reset the request
 * to NONE and republish the outcome on the static Action events that other scripts subscribe to.
 * Update polls friend games and refreshes the lobby heartbeat through the friends and matchmaker
 * objects built in Awake, and scene loads turn friend polling on only in the Home scene.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayFabHandler : MonoBehaviour
{
    /// <summary>
    /// The singleton set by the first Awake; later copies of the component destroy their own game
    /// object instead of replacing it.
    /// </summary>
    static PlayFabHandler instance;

    /// <summary>
    /// Passed to PlayFabManager.Init in Awake, so it must be set in the inspector before the scene
    /// starts.
    /// </summary>
    [SerializeField]
    string titleId;

    /// <summary>
    /// On success the string is the player's PlayFabId and the flag is true; on a LOGIN failure it
    /// is the error message and the flag is false.
    /// </summary>
    public static Action<string, bool> onLoginEvent;
    public static Action<uint> onGetVersions;
    /// <summary>
    /// Raised for every PlayFab error, and also with made-up codes for bad successes:
    /// UnableToConnectToDatabase when title data is null, and UnknownError for a missing friends
    /// list, player data, matchmaking ticket or cloud script result.
    /// </summary>
    public static Action<PlayFabErrorCode> onPlayFabError;
    public static Action<int> onGetStatisticValue;
    public static Action<bool> onPlayerStatisticUpdated;
    public static Action<List<PlayFabStructs.LeaderboardInfo>> onGetLeaderboard;
    public static Action<string> onNameUpdated;
    public static Action<Dictionary<string, string>> onGetTitleData;
    /// <summary>
    /// True when a link succeeds or PlayFab answers AccountAlreadyLinked, false when the Facebook
    /// account is already claimed by another PlayFab player.
    /// </summary>
    public static Action<bool> onFacebookAccountLinked;
    public static Action<string> onPhotonAuth;
    /// <summary>
    /// Carries the lobby id read from the registerGame script result, an empty string when the
    /// script returned nothing, or "ERROR" when the script failed.
    /// </summary>
    public static Action<string> onRegisterGame;
    public static Action<bool> onGameValidated;
    public static Action<List<PlayFabFacebookFriend>> onFriendsListReceived;
    public static Action<List<RankedGameInfo>> onGetCurrentGames;
    public static Action<List<FriendGameInfo>> onGetFriendGames;
    public static Action<Dictionary<string, string>> onPlayerDataReceived;
    /// <summary>
    /// Falls back to 1000 whenever no parsable ELO value is found.
    /// </summary>
    public static Action<int> onPlayerEloReceived;

    /// <summary>
    /// LOGGED_OUT from Awake, LOGGED_IN after OnLoginSuccess, and back to LOGGED_OUT when a LOGIN
    /// or LOGIN_FACEBOOK request errors.
    /// </summary>
    PLAYFABSTATE current_state;
    /// <summary>
    /// A single flag shared by all requests: a start sets it and any callback clears it.
    /// LinkDeviceUnlinkFacebookProcess waits on it to run its two steps in order.
    /// </summary>
    bool _isBusy;

    public static PlayFabHandler Instance { get { return instance; } }
    private enum PLAYFABREQUEST { NONE, LOGIN, GET_STATISTIC_VERSION, GET_PLAYER_STATISTIC_VALUE, UPDATE_STATISTIC, GET_LEADERBOARD, GET_FRIEND_LEADERBOARD, UPDATE_NAME, UPDATE_USER_DATA, GET_TITLE_DATA, LINK_FACEBOOK, GET_PHOTON_AUTH, UNLINK_FACEBOOK, LOGIN_FACEBOOK, FRIENDS_LIST, GET_GAMES, MATCHMAKE, GET_FRIENDS_GAMES,GET_USER_DATA };
    PLAYFABREQUEST current_request, previous_request;

    /// <summary>
    /// The setter moves the old value into previous_request, so HandlePlayFabError can log the last
    /// two request kinds. Only one slot exists, so a new request overwrites the kind of any request
    /// still in flight.
    /// </summary>
    PLAYFABREQUEST CurrentRequest { get { return current_request; } set { previous_request = current_request; current_request = value; } }

    //Photon Authentication
    private string currentPhotonToken;
    /// <summary>
    /// Set from the login result's AccountInfo and read back through GetUserId.
    /// </summary>
    string currentUserId;

    /// <summary>
    /// Cached display name: filled from the login profile and from a confirmed name update, and
    /// compared in UpdatePlayerName to skip calls that would change nothing.
    /// </summary>
    string userName;
    public PlayFabFriends friends;
    public PlayFabMatchmaker matchmaker;
    // Use this for initialization
    void Awake()
    {
        // The friends object is built before SetPollState is called on it, and both helpers exist
        // before OnSceneLoaded and Update can use them.
        if (instance == null)
        {
            _isBusy = false;
            instance = this;
            DontDestroyOnLoad(gameObject);
            friends = new PlayFabFriends();
            friends.SetPollState(false);
            CurrentRequest = PLAYFABREQUEST.NONE;

            // The PlayFabManager and FacebookManager events are subscribed before
            // PlayFabManager.Init runs with the title id.
            SetManagerCallbacks();
            matchmaker = new PlayFabMatchmaker();
            PlayFabManager.Init(titleId);
            current_state = PLAYFABSTATE.LOGGED_OUT;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
        else if (instance != this)
        {
            // Keeps the instance that survived an earlier scene load, since that one holds the
            // subscriptions and the login state.
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// Routes each static PlayFabManager and FacebookManager event to a handler on this instance.
    /// The subscriptions are made once, from the first Awake.
    /// </summary>
    void SetManagerCallbacks()
    {
        PlayFabManager.onResponseReceived += OnResponseReceived;
        PlayFabManager.onPlayFabError += HandlePlayFabError;
        PlayFabManager.onLoginSuccess += OnLoginSuccess;
        PlayFabManager.onGetStatisticVersion += OnGetStatisticVersion;
        PlayFabManager.onGetPlayerStatistics += OnGetPlayerStatistics;
        PlayFabManager.onPlayerStatisticUpdated += OnPlayerStatisticUpdated;
        PlayFabManager.onGetLeaderboard += OnGetLeaderboard;
        PlayFabManager.onNameUpdated += OnNameUpdated;
        PlayFabManager.onGetTitleData += OnGetTitleData;
        PlayFabManager.onFacebookAccountLinked += OnFacebookAccountLinked;
        PlayFabManager.onPhotonAuth += OnPhotonAuth;
        PlayFabManager.onGetCurrentGames += OnGetCurrentGames;
        PlayFabManager.onGetPlayerData += OnGetPlayerData;
        PlayFabManager.onGetPlayFabIdFromFacebook += OnGetPlayFabIdFromFacebook;
        FacebookManager.onFacebookLogin += OnFacebookLogin;
    }

    /// <summary>
    /// Runs the redeemMatchmakerTicket cloud script with the lobby and ticket from a matchmaking
    /// result. OnTicketRedeemed turns the answer into onGameValidated.
    /// </summary>
    void RedeemMatchmakerTicket(string lobbyId, string ticket)
    {
        PlayFabClientAPI.ExecuteCloudScript(
            new ExecuteCloudScriptRequest()
            {
                FunctionName = "redeemMatchmakerTicket",
                GeneratePlayStreamEvent = true,
                FunctionParameter = new
                {
                    ticket = ticket,
                    lobbyId = lobbyId
                }
            }
            ,
            OnTicketRedeemed, HandlePlayFabError);

    }

    /// <summary>
    /// Returns at once when already logged in, so a repeated call never starts a second login.
    /// Otherwise it logs in with the Android device id, and the result arrives in OnLoginSuccess or
    /// in the LOGIN case of HandlePlayFabError.
    /// </summary>
    public void PlayFabLogin(string customId = "")
    {
        if (current_state == PLAYFABSTATE.LOGGED_IN) { return; }
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.LOGIN;
        PlayFabManager.LoginWithAndroidDeviceID();
    }

    public void UnlinkDevice()
    {
        _isBusy = true;
        PlayFabManager.UnlinkAndroidDevice();
    }
    /// <summary>
    /// LinkDeviceUnlinkFacebookProcess calls this and then waits for _isBusy to clear, so the busy
    /// flag is what orders the device link before the Facebook unlink.
    /// </summary>
    public void LinkDevice()
    {
        _isBusy = true;
        PlayFabManager.LinkAndroidDevice();
    }

    /// <summary>
    /// Used by OnFacebookLogin when no PlayFab session exists. A failure sets the state to
    /// LOGGED_OUT in the LOGIN_FACEBOOK case of HandlePlayFabError.
    /// </summary>
    public void LoginWithFacebook(string facebookToken, bool createAccount = false)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.LOGIN_FACEBOOK;
        PlayFabManager.LoginWithFacebook(facebookToken, createAccount);
    }
    /// <summary>
    /// Runs the deleteUser cloud script with the target id and the configured title id.
    /// OnDeletedUser only clears the busy state, so no event reports the outcome.
    /// </summary>
    public void DeleteUser(string playfabId)
    {
        _isBusy = true;
        Debug.Log("Deleting user " + playfabId);
        PlayFabClientAPI.ExecuteCloudScript(
           new ExecuteCloudScriptRequest()
           {
               FunctionName = "deleteUser",
               FunctionParameter = new
               {
                   playfabId = playfabId,
                   titleId = PlayFabSettings.TitleId
               },
               GeneratePlayStreamEvent = true
           }
           ,
           OnDeletedUser, HandlePlayFabError);
    }
    /// <summary>
    /// The newest version arrives through OnGetStatisticVersion as onGetVersions.
    /// </summary>
    public void GetStatisticVersion(string statisticName)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.GET_STATISTIC_VERSION;
        PlayFabManager.GetStatisticVersion(statisticName);
    }

    /// <summary>
    /// The single name is wrapped in an array for PlayFabManager. The value is only reported if
    /// CurrentRequest still reads GET_PLAYER_STATISTIC_VALUE when the answer arrives.
    /// </summary>
    public void GetPlayerStatisticValue(string statisticName)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.GET_PLAYER_STATISTIC_VALUE;
        PlayFabManager.GetPlayerStatistics(new string[] { statisticName });
    }

    /// <summary>
    /// Success is reported as true by OnPlayerStatisticUpdated, and failure as false by the
    /// UPDATE_STATISTIC case of HandlePlayFabError.
    /// </summary>
    public void UpdatePlayerStatistic(string statisticName, int value)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.UPDATE_STATISTIC;
        PlayFabManager.UpdatePlayerStatistic(statisticName, value);
    }
    public void GetLeaderboard(string statisticName)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.GET_LEADERBOARD;
        PlayFabManager.GetLeaderboard(statisticName, 0, 100, false);
    }
    public void UpdatePlayerName(string newName)
    {
        // The name is cached when the server confirms it, so a failed update is sent again.
        if (userName != newName)
        {
            // The request is sent only when the name differs, so _isBusy and CurrentRequest stay
            // untouched when it is the same.
            _isBusy = true;
            Debug.Log("Updating player name to " + newName);
            CurrentRequest = PLAYFABREQUEST.UPDATE_NAME;
            PlayFabManager.UpdatePlayerName(newName);
        }
    }

    /// <summary>
    /// The answer comes back through OnGetTitleData, where a null Data dictionary is turned into an
    /// UnableToConnectToDatabase error.
    /// </summary>
    public void GetTitleData(string key)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.GET_TITLE_DATA;
        PlayFabManager.GetTitleData(key);
    }

    public PLAYFABSTATE GetState()
    {
        return current_state;
    }

    public string GetName()
    {
        return userName;
    }

    public bool IsUserLogged()
    {
        return current_state == PLAYFABSTATE.LOGGED_IN;
    }
    
    /// <summary>
    /// Errors are sorted in the LINK_FACEBOOK case of HandlePlayFabError. An already-claimed
    /// account makes it fetch the owning player's data.
    /// </summary>
    public void LinkFacebook(string accessToken, bool forceLink = false)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.LINK_FACEBOOK;
        PlayFabManager.LinkFacebookAccount(accessToken, forceLink);
    }

    internal void UnlinkFacebook()
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.UNLINK_FACEBOOK;
        PlayFabManager.UnlinkFacebookAccount();
    }

    /// <summary>
    /// OnPhotonAuth caches the returned token in currentPhotonToken, which GetPhotonToken returns
    /// and SetPhotonToken can overwrite.
    /// </summary>
    public void GetPhotonAuthenticationToken(string appid)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.GET_PHOTON_AUTH;
        PlayFabManager.GetPhotonAuthToken(appid);
    }

    public void RegisterGameFromServer(string address, Region gameRegion, bool friendGame = false,string friendID = "")
    {
        string ipAddress = address.Substring(0, address.Length - 5);
        string port = address.Substring(address.Length - 4);

        object request;

        // The friend request uses the keys "ExpectedFriend" and "Mode", the same tag keys
        // OnFriendGamesReceived looks for. The online mode is sent plus one.
        if (friendGame)
        {
            request = new
            {
                Region = gameRegion,
                IPAddress = ipAddress,
                Port = port,
                ExpectedFriend = "ExpectedFriend",
                id = friendID,
                Mode = "Mode",
                modeID = MultiplayerParams.Instance.GetOnlineMode() + 1
            };

        }
        else
        {
            // Online modes up to 2 register in lobby "Ranked2Goals" and higher modes in
            // "Ranked3Goals". For example mode 2 goes to Ranked2Goals and mode 3 to Ranked3Goals.
            // The rank is sent under "RANK", the tag OnGetCurrentGames requires.
            request = new
            {
                LobbyId = MultiplayerParams.Instance.GetOnlineMode() <= 2 ? "Ranked2Goals" : "Ranked3Goals",
                Region = gameRegion,
                IPAddress = ipAddress,
                Port = port,
                RANK = "RANK",
                rank = matchmaker.GetRank()
            };
        }

        // Both request shapes go to the same registerGame script. OnRegisterGame pulls the lobby
        // id out of the result.
        _isBusy = true;
        PlayFabClientAPI.ExecuteCloudScript(
            new ExecuteCloudScriptRequest()
            {
                FunctionName = "registerGame",
                GeneratePlayStreamEvent = true,
                FunctionParameter = request
            }
            ,
            OnRegisterGame, HandlePlayFabError);
    }

    /// <summary>
    /// Asks for linked accounts, display name and last login because OnFriendsListReceived builds
    /// each friend from the Facebook linked account and the LastLogin time.
    /// </summary>
    internal void GetFriends()
    {
        CurrentRequest = PLAYFABREQUEST.FRIENDS_LIST;
        _isBusy = true;
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest() { IncludeFacebookFriends = true, ProfileConstraints = new PlayerProfileViewConstraints() { ShowLinkedAccounts = true, ShowDisplayName = true, ShowLastLogin = true } }, OnFriendsListReceived, HandlePlayFabError);
    }

    /// <summary>
    /// Shares OnDeletedUser as its completion, which only clears the busy state and reports
    /// nothing.
    /// </summary>
    public void DeregisterGameFromServer(string lobby)
    {
        _isBusy = true;
        PlayFabClientAPI.ExecuteCloudScript(
            new ExecuteCloudScriptRequest()
            {
                FunctionName = "deregisterGame",
                GeneratePlayStreamEvent = true,
                FunctionParameter = new
                {
                    lobbyId = lobby
                }
            }
            ,
            OnDeletedUser, HandlePlayFabError);
    }

    /// <summary>
    /// Maps the flag to GameInstanceState Open or Closed. OnGetCurrentGames lists only Open games,
    /// so closing a room removes it from ranked listings.
    /// </summary>
    public void SetRoomState(string lobbyId, bool isOpen)
    {
        _isBusy = true;
        PlayFabClientAPI.ExecuteCloudScript(
            new ExecuteCloudScriptRequest()
            {
                FunctionName = "setGameServerInstanceState",
                FunctionParameter = new
                {
                    lobbyId = lobbyId,
                    lobbyState = isOpen ? GameInstanceState.Open : GameInstanceState.Closed
                },
                GeneratePlayStreamEvent = true
            }
            ,
            OnDeletedUser, HandlePlayFabError);
    }

    /// <summary>
    /// Sets the matchmaker to RANKED before the query; the list arrives in OnGetCurrentGames.
    /// </summary>
    public void GetCurrentGames(string gameMode)
    {
        if(matchmaker != null)
        {
            matchmaker.SetMatchType(MATCHTYPES.RANKED);
        }

        CurrentRequest = PLAYFABREQUEST.GET_GAMES;
        _isBusy = true;
        PlayFabManager.GetCurrentGames(gameMode);
    }

    /// <summary>
    /// With StartNewIfNoneFound false, only an existing game can be matched. A returned ticket is
    /// then redeemed in OnMatchmakeResult.
    /// </summary>
    public void Matchmake(string lobbyId)
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.MATCHMAKE;


        PlayFabClientAPI.Matchmake(new MatchmakeRequest() { LobbyId = lobbyId, StartNewIfNoneFound = false }, OnMatchmakeResult, HandlePlayFabError);

    }

    /// <summary>
    /// Queries the "FriendGame" mode in the current Photon region; OnFriendGamesReceived turns the
    /// games into FriendGameInfo entries.
    /// </summary>
    internal void GetFriendsGames()
    {
        _isBusy = true;
        CurrentRequest = PLAYFABREQUEST.GET_FRIENDS_GAMES;
        PlayFabClientAPI.GetCurrentGames(new CurrentGamesRequest() { Region = PhotonConnection.Instance.GetRegion(), GameMode = "FriendGame" }, OnFriendGamesReceived, HandlePlayFabError);
    }

    /// <summary>
    /// Stores the matchmaker's ELO as text under "ELO", the key OnGetPlayerElo parses back. For
    /// example 1250 is saved as "1250".
    /// </summary>
    internal void UpdatePlayerElo()
    {
        CurrentRequest = PLAYFABREQUEST.UPDATE_USER_DATA;

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("ELO", matchmaker.GetElo().ToString());
        _isBusy = true;
        PlayFabManager.UpdatePublicPlayerData(data);
    }

    /// <summary>
    /// The records written by these update methods use the keys "Data", "Energy", "Levels" and
    /// "Gear", the same ones GetFullPlayerData and OnGetPlayFabIdFromFacebook read back.
    /// </summary>
    internal void UpdatePlayerData()
    {
        CurrentRequest = PLAYFABREQUEST.UPDATE_USER_DATA;
        _isBusy = true;
        PlayFabData data = new PlayFabData(MultiplayerParams.Instance.localUser);
        PlayFabManager.UpdatePublicPlayerData(new Dictionary<string, string>() { { "Data", data.ToJson() } });
    }

    internal void UpdatePlayerLevels()
    {
        CurrentRequest = PLAYFABREQUEST.UPDATE_USER_DATA;
        _isBusy = true;
        PlayFabLevels levels = new PlayFabLevels();
        PlayFabManager.UpdatePublicPlayerData(new Dictionary<string, string>() { { "Levels", levels.ToJson() } });
    }

    internal void UpdatePlayerGear()
    {
        CurrentRequest = PLAYFABREQUEST.UPDATE_USER_DATA;
        _isBusy = true;
        PlayFabGear g = new PlayFabGear();
        g.SetUniforms(ref DataSaveManager.uniformsUnlocked);
        g.SetBoots(ref DataSaveManager.bootsUnlocked);
        g.SetBalls(ref DataSaveManager.ballsUnlocked);
        PlayFabManager.UpdatePublicPlayerData(new Dictionary<string, string>() { { "Gear", g.ToJson() } });
    }

    internal void UpdatePlayerEnergy()
    {
        CurrentRequest = PLAYFABREQUEST.UPDATE_USER_DATA;
        _isBusy = true;
        PlayFabEnergy e = new PlayFabEnergy(DataSaveManager.energy);
        PlayFabManager.UpdatePublicPlayerData(new Dictionary<string, string>() { { "Energy", e.ToJson() } });
    }

    /// <summary>
    /// Writes Gear and Data together in one UpdatePublicPlayerData call instead of two separate
    /// updates.
    /// </summary>
    internal void UpdatePlayerGearCurrency()
    {
        CurrentRequest = PLAYFABREQUEST.UPDATE_USER_DATA;
        _isBusy = true;


        PlayFabGear g = new PlayFabGear();
        g.SetUniforms(ref DataSaveManager.uniformsUnlocked);
        g.SetBoots(ref DataSaveManager.bootsUnlocked);
        g.SetBalls(ref DataSaveManager.ballsUnlocked);

        PlayFabData data = new PlayFabData(MultiplayerParams.Instance.localUser);

        PlayFabManager.UpdatePublicPlayerData(new Dictionary<string, string>() { { "Gear", g.ToJson() }, { "Data", data.ToJson() } });
    }

    /// <summary>
    /// Replaces u.name with the Facebook name when Facebook is logged in, before both the name
    /// update and the Data record are built from u. If the name differs, UpdatePlayerName sets
    /// CurrentRequest to UPDATE_NAME, which then stays as the recorded kind while the data update
    /// is also in flight.
    /// </summary>
    internal void FullPlayerUpdate()
    {
        CurrentRequest = PLAYFABREQUEST.UPDATE_USER_DATA;
        _isBusy = true;

        UserData u = MultiplayerParams.Instance.localUser;
        if (FacebookManager.Instance.IsUserLogged())
        {
            u.name = FacebookManager.Instance.GetFBName();
        }
        UpdatePlayerName(u.GetName());
        PlayFabData data = new PlayFabData(u);

        PlayFabEnergy e = new PlayFabEnergy(DataSaveManager.energy);
        PlayFabLevels l = new PlayFabLevels();

        PlayFabGear g = new PlayFabGear();
        g.SetUniforms(ref DataSaveManager.uniformsUnlocked);
        g.SetBoots(ref DataSaveManager.bootsUnlocked);
        g.SetBalls(ref DataSaveManager.ballsUnlocked);
        PlayFabManager.UpdatePublicPlayerData(new Dictionary<string, string>() { { "Data", data.ToJson() }, { "Energy", e.ToJson() }, { "Levels", l.ToJson() }, { "Gear", g.ToJson() } });
    }

    /// <summary>
    /// A script error makes OnHeartbeatRefresh call matchmaker.RefreshFail. Update starts this call
    /// whenever the matchmaker says the heartbeat is due.
    /// </summary>
    internal void RefreshGameHeartbeat(string lobby)
    {
        _isBusy = true;
        PlayFabClientAPI.ExecuteCloudScript(
            new ExecuteCloudScriptRequest()
            {
                FunctionName = "refreshGameServerInstanceHeartbeat",
                FunctionParameter = new
                {
                    lobbyId = lobby
                },
                GeneratePlayStreamEvent = true
            }
            ,
            OnHeartbeatRefresh, HandlePlayFabError);
    }

    public string GetUserId()
    {
        return currentUserId;
    }

    public string GetPhotonToken()
    {
        return currentPhotonToken;
    }

    public void SetPhotonToken(string t)
    {
        currentPhotonToken = t;
    }

    internal void PhotonFriendsUpdated()
    {
        friends.UpdateFriendsFromPhoton();
    }


    public void JoinFriendGame(string friendName, string lobbyID)
    {
        matchmaker.JoinFriendGame(friendName, lobbyID);
    }

    /// <summary>
    /// An empty id leaves PlayFabId unset, so the request reads the logged-in player's own record;
    /// any other id reads that player's record. The same rule holds for GetFullPlayerData and
    /// GetPlayerData.
    /// </summary>
    internal void GetPlayerElo(string playFabId = "")
    {
        CurrentRequest = PLAYFABREQUEST.GET_USER_DATA;
        GetUserDataRequest request;

        if(playFabId == string.Empty)
        {
            request = new GetUserDataRequest();
            request.Keys = new List<string>() { "ELO" };
        }
        else
        {
            request = new GetUserDataRequest();
            request.Keys = new List<string>() { "ELO" };
            request.PlayFabId = playFabId;
        }
        _isBusy = true;
        PlayFabClientAPI.GetUserData(request, OnGetPlayerElo, HandlePlayFabError);
    }

    /// <summary>
    /// Asks for all four public record keys; OnGetPlayerData keeps only the ones marked Public.
    /// </summary>
    internal void GetFullPlayerData(string playFabId = "")
    {
        CurrentRequest = PLAYFABREQUEST.GET_USER_DATA;
        GetUserDataRequest request;

        if (playFabId == string.Empty)
        {
            request = new GetUserDataRequest();
            request.Keys = new List<string>() { "Data", "Energy", "Levels", "Gear" };
        }
        else
        {
            request = new GetUserDataRequest();
            request.Keys = new List<string>() { "Data", "Energy", "Levels", "Gear" };
            request.PlayFabId = playFabId;
        }
        _isBusy = true;
        PlayFabClientAPI.GetUserData(request, OnGetPlayerData, HandlePlayFabError);
    }

    internal void GetPlayerData(string playFabId = "")
    {
        CurrentRequest = PLAYFABREQUEST.GET_USER_DATA;
        GetUserDataRequest request;

        if (playFabId == string.Empty)
        {
            request = new GetUserDataRequest();
            request.Keys = new List<string>() { "Data" };
        }
        else
        {
            request = new GetUserDataRequest();
            request.Keys = new List<string>() { "Data" };
            request.PlayFabId = playFabId;
        }
        _isBusy = true;
        PlayFabClientAPI.GetUserData(request, OnGetPlayerData, HandlePlayFabError);
    }

    /// <summary>
    /// These single-key readers (Gear, Energy, Levels) have no id parameter, so they read only the
    /// logged-in player's own data.
    /// </summary>
    internal void GetPlayerGear()
    {
        CurrentRequest = PLAYFABREQUEST.GET_USER_DATA;

        GetUserDataRequest request = new GetUserDataRequest();
        request.Keys = new List<string>() { "Gear" };

        _isBusy = true;


        PlayFabClientAPI.GetUserData(request, OnGetPlayerData, HandlePlayFabError);
    }

    internal void GetPlayerEnergy()
    {
        CurrentRequest = PLAYFABREQUEST.GET_USER_DATA;

        GetUserDataRequest request = new GetUserDataRequest();
        request.Keys = new List<string>() { "Energy" };

        _isBusy = true;


        PlayFabClientAPI.GetUserData(request, OnGetPlayerData, HandlePlayFabError);
    }

    internal void GetPlayerLevels()
    {
        CurrentRequest = PLAYFABREQUEST.GET_USER_DATA;

        GetUserDataRequest request = new GetUserDataRequest();
        request.Keys = new List<string>() { "Levels" };

        _isBusy = true;


        PlayFabClientAPI.GetUserData(request, OnGetPlayerData, HandlePlayFabError);
    }

    /// <summary>
    /// Hosts the friend's picture download as a coroutine on this component.
    /// </summary>
    internal void PictureReceived(PlayFabFacebookFriend playFabFacebookFriend)
    {
        StartCoroutine(playFabFacebookFriend.DownloadPicture());
    }

    //  LOGIN CALLBACKS

    void OnLoginSuccess(LoginResult result)
    {
        current_state = PLAYFABSTATE.LOGGED_IN;
        _isBusy = false;

        // Without a profile, userName keeps whatever value it held before.
        if (result.InfoResultPayload.PlayerProfile != null)
        {
            userName = result.InfoResultPayload.PlayerProfile.DisplayName;
        }

        currentUserId = result.InfoResultPayload.AccountInfo.PlayFabId;

        if (onLoginEvent != null)
            onLoginEvent.Invoke(result.InfoResultPayload.AccountInfo.PlayFabId, true);

        CurrentRequest = PLAYFABREQUEST.NONE;

    }

    /// <summary>
    /// Reports the Version of the last entry in the returned list through onGetVersions.
    /// </summary>
    void OnGetStatisticVersion(GetPlayerStatisticVersionsResult result)
    {
        _isBusy = false;
        if (onGetVersions != null)
            onGetVersions.Invoke(result.StatisticVersions[result.StatisticVersions.Count - 1].Version);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnGetPlayerStatistics(GetPlayerStatisticsResult result)
    {
        _isBusy = false;

        // The value is reported only when the recorded request still matches. For example, if an
        // UpdatePlayerStatistic call overwrote CurrentRequest in the meantime, the value is
        // dropped without an event.
        if (CurrentRequest == PLAYFABREQUEST.GET_PLAYER_STATISTIC_VALUE)
        {
            Debug.Log(result.Statistics.Count);
            if (result.Statistics.Count > 0)
            {
                if (onGetStatisticValue != null)
                    onGetStatisticValue.Invoke(result.Statistics[result.Statistics.Count - 1].Value);
            }
        }

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnPlayerStatisticUpdated(UpdatePlayerStatisticsResult result)
    {
        _isBusy = false;
        if (onPlayerStatisticUpdated != null)
            onPlayerStatisticUpdated.Invoke(true);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Converts each PlayFab entry into a LeaderboardInfo, keeping the order the server returned.
    /// </summary>
    void OnGetLeaderboard(GetLeaderboardResult result)
    {
        _isBusy = false;

        List<PlayFabStructs.LeaderboardInfo> lResult = new List<PlayFabStructs.LeaderboardInfo>();
        for (int i = 0; i < result.Leaderboard.Count; i++)
        {
            lResult.Add(new PlayFabStructs.LeaderboardInfo(result.Leaderboard[i]));
        }

        if (onGetLeaderboard != null)
            onGetLeaderboard.Invoke(lResult);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// The around-player form feeds the same onGetLeaderboard event, so subscribers get one list
    /// type whichever query produced it.
    /// </summary>
    void OnGetLeaderboard(GetLeaderboardAroundPlayerResult result)
    {
        _isBusy = false;

        List<PlayFabStructs.LeaderboardInfo> lResult = new List<PlayFabStructs.LeaderboardInfo>();
        for (int i = 0; i < result.Leaderboard.Count; i++)
        {
            lResult.Add(new PlayFabStructs.LeaderboardInfo(result.Leaderboard[i]));
        }
        if (onGetLeaderboard != null)
            onGetLeaderboard.Invoke(lResult);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnNameUpdated(UpdateUserTitleDisplayNameResult result)
    {
        _isBusy = false;
        // The name confirmed by the server becomes the cached name that UpdatePlayerName compares
        // against.
        userName = result.DisplayName;
        if (onNameUpdated != null)
            onNameUpdated.Invoke(result.DisplayName);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnGetTitleData(GetTitleDataResult result)
    {
        _isBusy = false;
        // A success with no data is reported as an error, not as an empty dictionary.
        if (result.Data == null)
        {
            if (onPlayFabError != null)
                onPlayFabError.Invoke(PlayFabErrorCode.UnableToConnectToDatabase);
        }
        else
        {
            if (onGetTitleData != null)
                onGetTitleData.Invoke(result.Data);
        }

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnFacebookAccountLinked(LinkFacebookAccountResult result)
    {
        _isBusy = false;
        if (onFacebookAccountLinked != null)
            onFacebookAccountLinked.Invoke(true);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnPhotonAuth(GetPhotonAuthenticationTokenResult result)
    {
        _isBusy = false;
        // Caching the token here is what lets GetPhotonToken return it later without another
        // request.
        currentPhotonToken = result.PhotonCustomAuthenticationToken;
        if (onPhotonAuth != null)
            onPhotonAuth.Invoke(result.PhotonCustomAuthenticationToken);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Handles errors from both PlayFabManager and the direct PlayFabClientAPI calls. It logs the
    /// last two request kinds and raises onPlayFabError for every error before any case-specific
    /// handling.
    /// </summary>
    void HandlePlayFabError(PlayFabError error)
    {
        _isBusy = false;
        Debug.LogError(PlayFabManager.lastRequest);
        Debug.LogError(previous_request);
        Debug.LogError(current_request);
        Debug.LogError(error.GenerateErrorReport());
        Debug.LogError("Error code: " + error.Error);
        if (onPlayFabError != null)
            onPlayFabError.Invoke(error.Error);


        // Branches on the last recorded request kind, and all branches end with CurrentRequest
        // back at NONE.
        switch (CurrentRequest)
        {
            case PLAYFABREQUEST.LOGIN:
                current_state = PLAYFABSTATE.LOGGED_OUT;
                if (onLoginEvent != null)
                    onLoginEvent.Invoke(error.ErrorMessage, false);
                break;
            case PLAYFABREQUEST.GET_STATISTIC_VERSION:
                break;
            case PLAYFABREQUEST.UPDATE_STATISTIC:
                if (onPlayerStatisticUpdated != null)
                    onPlayerStatisticUpdated.Invoke(false);

                break;
            case PLAYFABREQUEST.GET_PLAYER_STATISTIC_VALUE:
                break;
            case PLAYFABREQUEST.LINK_FACEBOOK:

                // The Facebook account belongs to another PlayFab player, so that player's id is
                // looked up. OnGetPlayFabIdFromFacebook then fetches its public data, and the link
                // is reported as failed.
                if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
                {
                    PlayFabManager.GetPlayFabIdFromFacebook(FacebookManager.Instance.GetFBId());
                    if (onFacebookAccountLinked != null)
                        onFacebookAccountLinked.Invoke(false);
                }
                else if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
                {
                    if (onFacebookAccountLinked != null)
                        onFacebookAccountLinked.Invoke(true);
                }
                break;
            case PLAYFABREQUEST.LOGIN_FACEBOOK:
                // A failed Facebook login leaves the player logged out, and then the same
                // claimed-or-linked checks as a link request are applied.
                current_state = PLAYFABSTATE.LOGGED_OUT;
                if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
                {
                    PlayFabManager.GetPlayFabIdFromFacebook(FacebookManager.Instance.GetFBId());
                    if (onFacebookAccountLinked != null)
                        onFacebookAccountLinked.Invoke(false);
                }
                else if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
                {
                    if (onFacebookAccountLinked != null)
                        onFacebookAccountLinked.Invoke(true);
                }
                break;
            default:
                // Other request kinds still get the claimed-or-linked checks, so those two error
                // codes are handled the same way whatever request was recorded.
                if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
                {
                    PlayFabManager.GetPlayFabIdFromFacebook(FacebookManager.Instance.GetFBId());

                    if (onFacebookAccountLinked != null)
                        onFacebookAccountLinked.Invoke(false);
                }
                else if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
                {
                    if (onFacebookAccountLinked != null)
                        onFacebookAccountLinked.Invoke(true);
                }
                break;
        }


        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnRegisterGame(ExecuteCloudScriptResult result)
    {
        _isBusy = false;
        // Stays an empty string when the script succeeded but returned no result, and that empty
        // string is what onRegisterGame receives.
        object response = string.Empty;

        if (result.Error == null)
        {

            if (result.FunctionResult != null)
            {
                // The script result is expected to be a JSON object whose "Message" member is
                // itself an object holding "LobbyId". That value is then cast to string for
                // onRegisterGame.
                PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
                object message;
                jsonResult.TryGetValue("Message", out message);
                jsonResult = (PlayFab.Json.JsonObject)message;
                jsonResult.TryGetValue("LobbyId", out response);
            }

        }
        else
        {
            // A script error is reported both as the "ERROR" lobby id and as an UnknownError
            // through onPlayFabError.
            response = "ERROR";
            Debug.LogError(result.Error.Message);

            if (onPlayFabError != null)
                onPlayFabError.Invoke(PlayFabErrorCode.UnknownError);
        }

        if (onRegisterGame != null)
            onRegisterGame.Invoke((string)response);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnMatchmakeResult(MatchmakeResult result)
    {
        _isBusy = false;

        // A ticket means a game was found, and it must be redeemed before the player may join. No
        // ticket counts as a failed matchmaking attempt.
        if (result.Ticket != null)
        {
            RedeemMatchmakerTicket(result.LobbyID, result.Ticket);
        }
        else
        {
            matchmaker.MatchmakeFailed();
            if (onPlayFabError != null)
                onPlayFabError.Invoke(PlayFabErrorCode.UnknownError);

        }

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnTicketRedeemed(ExecuteCloudScriptResult result)
    {
        // The redemption answer becomes onGameValidated: false when the script errored, otherwise
        // the "TicketIsValid" value from the script's JSON result, cast to bool.
        _isBusy = false;
        object isValid;

        if (result.Error != null)
        {
            Debug.LogError(result.Error.Message);
            isValid = false;
        }
        else
        {
            PlayFab.Json.JsonObject jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
            jsonResult.TryGetValue("TicketIsValid", out isValid);

        }

        if (onGameValidated != null)
            onGameValidated.Invoke((bool)isValid);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Builds one PlayFabFacebookFriend for each Facebook linked account on each friend's profile,
    /// so friends with no Facebook link are left out. Each entry starts with its game state set to
    /// false.
    /// </summary>
    void OnFriendsListReceived(GetFriendsListResult result)
    {
        _isBusy = false;
        //FRIENDS CAN HAVE A FRIEND IDENTITY INSIDE PROFILE.LINKEDACCOUnts with facebook reference
        List<PlayFabFacebookFriend> l = new List<PlayFabFacebookFriend>();
        if (result.Friends != null)
        {
            for (int i = 0; i < result.Friends.Count; i++)
            {
                bool onGame = false;
                //LINKED ACCOUNTS HAVE THE FACEBOOK INFORMATION
                for (int j = result.Friends[i].Profile.LinkedAccounts.Count, k = 0; k < j; k++)
                {
                    if (result.Friends[i].Profile.LinkedAccounts[k].Platform == LoginIdentityProvider.Facebook)
                    {
                        PlayFabFacebookFriend friend = new PlayFabFacebookFriend(result.Friends[i].FriendPlayFabId, result.Friends[i].Profile.LinkedAccounts[k].PlatformUserId, result.Friends[i].Profile.DisplayName);
                        friend.SetState(onGame);
                        // LastLogin is nullable in the profile and is cast to a plain DateTime
                        // here.
                        friend.SetLogin((DateTime)result.Friends[i].Profile.LastLogin);
                        l.Add(friend);
                    }
                }
            }
        }
        else
        {
            if (onPlayFabError != null)
                onPlayFabError.Invoke(PlayFabErrorCode.UnknownError);
        }

        // The list replaces the stored friends even when it is empty, as it is when Friends was
        // null.
        if (friends == null)
        {
            friends = new PlayFabFriends();
        }

        friends.SetFriendList(l);

        if (onFriendsListReceived != null)
            onFriendsListReceived.Invoke(l);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Lists only Open games that carry a "RANK" tag. The host is the first player id, or empty
    /// when no players are listed. Every tag is logged first.
    /// </summary>
    void OnGetCurrentGames(CurrentGamesResult result)
    {
        _isBusy = false;

        // The capacity is GameCount, but fewer entries are added when games are closed or
        // untagged.
        List<RankedGameInfo> infos = new List<RankedGameInfo>(result.GameCount);

        for (int i = 0; i < result.GameCount; i++)
        {
            foreach (KeyValuePair<string, string> t in result.Games[i].Tags)
            {
                Debug.Log(t.Key + "," + t.Value);
            }
            if (result.Games[i].GameServerStateEnum == GameInstanceState.Open)
            {
                string rank;
                if (result.Games[i].Tags.TryGetValue("RANK", out rank))
                {
                    infos.Add(new RankedGameInfo(result.Games[i].LobbyID, result.Games[i].PlayerUserIds.Count > 0 ? result.Games[i].PlayerUserIds[0] : string.Empty, rank, result.Games[i].RunTime));
                }
                else
                {
                    Debug.Log("Rank couldn't be retrieved " + result.Games[i].LobbyID);
                }
            }
        }

        if (onGetCurrentGames != null)
            onGetCurrentGames.Invoke(infos);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Four cases. With a valid Facebook login, a PlayFab session links Facebook and no session
    /// logs in with it. With an invalid login, a session relinks the device and unlinks Facebook,
    /// and no session falls back to the device login. Cached friends are cleared in both invalid
    /// cases.
    /// </summary>
    void OnFacebookLogin(bool validLogin)
    {
        _isBusy = false;

        if (validLogin)
        {
            if (IsUserLogged())
            {
                Debug.Log("Linkin facebook");
                LinkFacebook(FacebookManager.Instance.GetCurrentAccessToken());
            }
            else
            {
                LoginWithFacebook(FacebookManager.Instance.GetCurrentAccessToken());
            }
        }
        else
        {
            if (IsUserLogged())
            {
                StartCoroutine(LinkDeviceUnlinkFacebookProcess());
            }
            else
            {
                PlayFabLogin();
            }

            if (friends != null)
            {
                Debug.Log("Clearing friends");
                friends.ClearFriends();
            }
        }
    }

    /// <summary>
    /// Runs the device link and the Facebook unlink in that order. Each step waits until _isBusy
    /// clears, so the unlink starts only after the link's callback has run.
    /// </summary>
    IEnumerator LinkDeviceUnlinkFacebookProcess()
    {
        Debug.Log("beginning unlinking process");
        LinkDevice();
        yield return new WaitUntil(delegate () { return !IsBusy(); });
        UnlinkFacebook();
        yield return new WaitUntil(delegate () { return !IsBusy(); });
        UnlinkProcessFinished();
    }

    void UnlinkProcessFinished()
    {
        Debug.Log("Account unlinked!");
    }

    /// <summary>
    /// Adds one FriendGameInfo for every game, open or not. infos[i] therefore matches Games[i],
    /// and the optional tags can be applied by index.
    /// </summary>
    void OnFriendGamesReceived(CurrentGamesResult result)
    {
        _isBusy = false;

        List<FriendGameInfo> infos = new List<FriendGameInfo>(result.GameCount);

        for (int i = 0; i < result.GameCount; i++)
        {
            infos.Add(new FriendGameInfo(result.Games[i].LobbyID, result.Games[i].PlayerUserIds.Count > 0 ? result.Games[i].PlayerUserIds[0] : string.Empty, result.Games[i].GameServerStateEnum == GameInstanceState.Open));

            if (result.Games[i].Tags.ContainsKey("ExpectedFriend"))
            {
                infos[i].SetExpectedUser(result.Games[i].Tags["ExpectedFriend"]);
            }
            if (result.Games[i].Tags.ContainsKey("Mode"))
            {
                // The Mode tag is parsed as an integer; RegisterGameFromServer writes it as the
                // online mode plus one.
                infos[i].SetMode(int.Parse(result.Games[i].Tags["Mode"]));
            }
        }
        if (onGetFriendGames != null)
            onGetFriendGames.Invoke(infos);

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Friend polling runs only in the Home scene. Entering Home also makes the matchmaker look for
    /// its references again and resets the friend game list before polling resumes.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if(scene.name != "Home")
        {
            friends.SetPollState(false);
        }
        else
        {
            if(matchmaker != null)
            {
                matchmaker.LookForReferences();
            }

            if(friends != null)
            {
                friends.ResetFriendGames();
                friends.SetPollState(true);
            }
        }
    }

    /// <summary>
    /// Serves every GetUserData read except ELO, and only passes on records marked Public. For
    /// example, a public Data record and a private Gear record produce a dictionary holding just
    /// "Data".
    /// </summary>
    void OnGetPlayerData(GetUserDataResult result)
    {
        _isBusy = false;

        if (result.Data != null)
        {
            Dictionary<string, string> output = new Dictionary<string, string>();

            foreach (KeyValuePair<string, UserDataRecord> t in result.Data)
            {
                if (t.Value.Permission == UserDataPermission.Public)
                {
                    output.Add(t.Key, t.Value.Value);
                }
            }

            if (onPlayerDataReceived != null)
                onPlayerDataReceived.Invoke(output);
        }
        else
        {
            Debug.LogError("No data requested was found");
            if (onPlayFabError != null)
                onPlayFabError.Invoke(PlayFabErrorCode.UnknownError);
        }

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Any failure to read a number yields 1000. A missing ELO key leaves elo empty, so TryParse
    /// fails; a value like "abc" fails the same way; null Data skips parsing and sends 1000
    /// directly.
    /// </summary>
    void OnGetPlayerElo(GetUserDataResult result)
    {
        _isBusy = false;

        if (result.Data != null)
        {
            string elo = string.Empty;
            foreach (KeyValuePair<string, UserDataRecord> t in result.Data)
            {
                if (t.Key == "ELO")
                {
                    elo = t.Value.Value;
                }
            }
            int output;
            if (!int.TryParse(elo, out output))
            {
                Debug.Log("value couldn't be parsed");
                output = 1000;
            }

            if (onPlayerEloReceived != null)
                onPlayerEloReceived.Invoke(output);
        }
        else
        {
            if (onPlayerEloReceived != null)
                onPlayerEloReceived.Invoke(1000);
        }

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    void OnHeartbeatRefresh(ExecuteCloudScriptResult result)
    {
        _isBusy = false;
        // Only failures are acted on: the matchmaker is told the refresh failed, and success needs
        // no follow-up.
        if (result.Error != null)
        {
            Debug.LogError(result.Error.Message);

            matchmaker.RefreshFail();
        }


        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Uses the first match for the Facebook id and asks for that player's four public records,
    /// which continues the already-claimed branch of HandlePlayFabError.
    /// </summary>
    void OnGetPlayFabIdFromFacebook(GetPlayFabIDsFromFacebookIDsResult result)
    {
        _isBusy = false;

        if (result.Data != null)
        {
            string playFabId = result.Data[0].PlayFabId;

            List<string> keys = new List<string>();
            keys.Add("Data");
            keys.Add("Gear");
            keys.Add("Levels");
            keys.Add("Energy");

            PlayFabManager.GetPublicPlayerData(keys, playFabId);

        }

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Shared completion for cloud script calls whose result is ignored: user deletion, game
    /// deregistration and room state changes.
    /// </summary>
    void OnDeletedUser(ExecuteCloudScriptResult result)
    {
        _isBusy = false;

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Clears the busy state for PlayFabManager requests that report only that a response arrived.
    /// </summary>
    void OnResponseReceived()
    {
        _isBusy = false;

        CurrentRequest = PLAYFABREQUEST.NONE;
    }

    /// <summary>
    /// Runs each frame: friend game polling when PlayFabFriends allows it, and a lobby heartbeat
    /// refresh when the matchmaker says one is due.
    /// </summary>
    void Update()
    {
        if (friends.CanPollFriendGames())
        {
            friends.PollFriendGames();
        }



        if (matchmaker.MustRefreshHeartBeat())
        {
            matchmaker.RefreshHeartbeat();
        }

    }

    /// <summary>
    /// The coroutine's WaitUntil checks this to sequence requests one after another.
    /// </summary>
    internal bool IsBusy()
    {
        return _isBusy;
    }
}
