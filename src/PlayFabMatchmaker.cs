/*
 * Drives matchmaking between PlayFab and Photon through events wired in the constructor. A
 * successful login stores the PlayFab id and asks for a Photon token and the player's Elo; the
 * token sets Photon custom auth and the Elo sets the rank. For ranked play a received game list is
 * sorted and the first game is tried through Matchmake. Each validation result then creates or
 * joins a Photon room, retries another game, or registers this client's own game. currentLobby,
 * _isMaster and _activeGameInstance are shared by all these steps, and heartbeats keep a
 * registered game alive.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabMatchmaker
{
    /// <summary>
    /// Filled only by OnGamesReceived; failed candidates are removed from it one by one.
    /// </summary>
    private List<RankedGameInfo> currentRankedGames;
    //USER VARS
    string playfabID;
    string photonToken;
    //ROOM/LOBBY VARS
    string currentLobby;
    string friendID;
    /// <summary>
    /// Time.time of the last heartbeat or of registering a game; MustRefreshHeartBeat measures 45
    /// seconds from it.
    /// </summary>
    float lastHeartBeat;
    int current_elo;
    /// <summary>
    /// Index into currentRankedGames of the game being tried, or -1 when none is left.
    /// </summary>
    int joinCandidate;
    int opponentElo;
    int currentJoinTries;    
    ELO_RANK current_rank;
    MATCHTYPES match_type;

    bool _isMaster;
    /// <summary>
    /// True while this client's own registered game should be kept alive; MatchmakeFailed uses it
    /// to choose between deregistering and trying another game.
    /// </summary>
    bool _activeGameInstance;

    public PlayFabMatchmaker()
    {
        PlayFabHandler.onLoginEvent += OnPlayFabLogin;
        PlayFabHandler.onPhotonAuth += OnPhotonAuthReceived;
        PlayFabHandler.onRegisterGame += OnGameRegistered;
        PlayFabHandler.onGameValidated += OnGameValidated;
        PlayFabHandler.onPlayerEloReceived += OnPlayerEloReceived;
        PlayFabHandler.onGetCurrentGames += OnGamesReceived;
        PhotonConnection.onMasterLeftRoom += OnMasterLeftRoom;
        PhotonConnection.onHostJoinedRoom += OnHostJoinedRoom;
    }

    ~PlayFabMatchmaker()
    {
        PlayFabHandler.onLoginEvent -= OnPlayFabLogin;
        PlayFabHandler.onPhotonAuth -= OnPhotonAuthReceived;
        PlayFabHandler.onRegisterGame -= OnGameRegistered;
        PlayFabHandler.onGameValidated -= OnGameValidated;
        PlayFabHandler.onPlayerEloReceived -= OnPlayerEloReceived;
        PlayFabHandler.onGetCurrentGames -= OnGamesReceived;
        PhotonConnection.onMasterLeftRoom -= OnMasterLeftRoom;
        PhotonConnection.onHostJoinedRoom -= OnHostJoinedRoom;
    }

    public void LookForReferences()
    {        
    }
    
    
    void GetPhotonAuthToken()
    {
        PlayFabHandler.Instance.GetPhotonAuthenticationToken(PhotonNetwork.PhotonServerSettings.AppID);
    }

    void CalculateRank()
    {
        // Elo below 1000 is raised to 1000 first. Examples: 1700 is SILVER, 2500 is PLATINUM, and
        // 3500 or more is DIAMOND.
        if (current_elo < 1000)
        {
            current_elo = 1000;
        }
        if (current_elo < 1500)
        {
            current_rank = ELO_RANK.BRONZE;
        }
        else if (current_elo < 2000)
        {
            current_rank = ELO_RANK.SILVER;
        }
        else if (current_elo < 2500)
        {
            current_rank = ELO_RANK.GOLD;
        }
        else if (current_elo < 3500)
        {
            current_rank = ELO_RANK.PLATINUM;
        }
        else
        {
            current_rank = ELO_RANK.DIAMOND;
        }
    }
    void SetCustomAuth()
    {
        // Photon gets the PlayFab id and the token as custom auth parameters. OnPlayFabLogin
        // stores the id before asking for the token, so both are set by the time this runs.
        AuthenticationValues av = new AuthenticationValues();
        av.AuthType = CustomAuthenticationType.Custom;
        av.AddAuthParameter("username", playfabID);
        av.AddAuthParameter("token", photonToken);
        PhotonNetwork.AuthValues = av;
        Debug.Log("Custom auth set");
    }

    public string GetRank()
    {
        return current_rank.ToString();
    }
  
    public void SetMatchType(MATCHTYPES type)
    {
        Debug.Log("Match Type set: " + type);        
        match_type = type;
    }

    public MATCHTYPES GetMatchType()
    {
        return match_type;
    }

    internal void CloseRoom()
    {
        PlayFabHandler.Instance.SetRoomState(currentLobby, false);
    }

    internal bool MustRefreshHeartBeat()
    {
        // After 45 seconds, a client that is not the room master stops heartbeats and just
        // restarts the timer; the master refreshes only while its game is active.
        if(Time.time - lastHeartBeat > 45)
        {
            if(!(PhotonConnection.Instance.IsRoomMaster()))
            {
                lastHeartBeat = Time.time;
                _activeGameInstance = false;
                return false;
            }
            return _activeGameInstance;
        }
        return false;
    }

    internal void RefreshHeartbeat()
    {
        Debug.Log("Refreshing game heartbeat");
        lastHeartBeat = Time.time;
        _activeGameInstance = true;
        PlayFabHandler.Instance.RefreshGameHeartbeat(currentLobby);
    }

    internal void RefreshFail()
    {
        _activeGameInstance = false;
    }

    private void JoinBestRankedGame()
    {
        SearchBestCandidate();        
        
        Debug.Log("My Rank: " + current_rank);

        if (joinCandidate != -1)
        {
            Debug.Log("Trying to join " + this.currentRankedGames[joinCandidate]);
            currentLobby = currentRankedGames[joinCandidate].lobbyId;
            PlayFabHandler.Instance.Matchmake(currentRankedGames[joinCandidate].lobbyId);
        }
        else
        {
            Debug.Log("No more ranked games available, searching again");
            
            // Online mode 2 or lower asks for Ranked2Goals, higher modes for Ranked3Goals. The new
            // list comes back through OnGamesReceived, which starts this search again.
            string mode = MultiplayerParams.Instance.GetOnlineMode() <= 2 ? "Ranked2Goals" : "Ranked3Goals";
            PlayFabHandler.Instance.GetCurrentGames(mode);
        }
    }

    /// <summary>
    /// Games of the player's own rank come first, shortest running time first, then the games of
    /// other ranks, shortest running time first.
    /// </summary>
    void SortGames()
    {
        currentRankedGames.Sort(delegate (RankedGameInfo x, RankedGameInfo y) 
        {
            if (x.GetRank() != y.GetRank())
            {
                if (x.GetRank() == current_rank)
                {
                    return -1;
                }
                else if (y.GetRank() == current_rank)
                {
                    return 1;
                }
                return x.GetRunningTime().CompareTo(y.GetRunningTime());
            }
            else
            {
                if (x.GetRank() == current_rank)
                {
                    return x.GetRunningTime().CompareTo(y.GetRunningTime());
                }
                else
                {
                    return x.GetRunningTime().CompareTo(y.GetRunningTime());
                }
            }
        });
        foreach (RankedGameInfo g in currentRankedGames)
        {
            Debug.Log(g);
        }
    }

    void SearchBestCandidate()
    {
        SortGames();                
        // After sorting, the preferred game is at index 0.
        if (currentRankedGames.Count > 0)
        {            
            joinCandidate = 0;
        }        
        else
        {
            joinCandidate = -1;
        }
    }

    internal int GetElo()
    {
        return current_elo;
    }

    internal void ComputeEloMatch(bool _hasWon)
    {
        // Runs only for RANKED matches; other match types leave the Elo unchanged.
        if (match_type == MATCHTYPES.RANKED)
        {
            // Example: 1000 against 1000 gives 10^5 for each side and dif 0.5, so a win adds 50
            // and a loss takes 50. Against 1400, dif is about 0.0099, so a win adds 99 and a loss
            // takes (int)(-0.99), which is 0.
            float userChance = Mathf.Pow(10, (current_elo / 200));
            float opponentChance = Mathf.Pow(10, (opponentElo / 200));
            float dif = userChance / (userChance + opponentChance);
            
            int newElo = current_elo;
            if (_hasWon)
            {
                newElo += (int)(100 * (1 - dif));
                // A win always gains at least 50, even against a much weaker opponent.
                if(newElo - current_elo <50)
                {
                    newElo = current_elo + 50;
                }
            }
            else
            {
                newElo += (int)(100 * (0 - dif));
            }
            
            current_elo =  newElo;
            PlayFabHandler.Instance.UpdatePlayerElo();
        }
    }

    internal void SetOpponentElo(int opponentElo)
    {
        this.opponentElo = opponentElo;
        Debug.Log(this.opponentElo);
    }

    internal void MatchmakeFailed()
    {
        // An active own game that fails matchmaking is taken off the server and the lobby is
        // cleared, with no search for other games.
        if(_activeGameInstance)
        {
            Debug.Log("Deregistering game");
            PlayFabHandler.Instance.DeregisterGameFromServer(this.currentLobby);
            _activeGameInstance = false;
            this.currentLobby = string.Empty;
        }
        else
        {
            JoinRoomFailed();
        }        
    }

    internal void JoinRoomFailed()
    {
        if (match_type == MATCHTYPES.RANKED)
        {
            // Removes the candidate that failed, which is always index 0 after sorting, and then
            // tries the next one. A failed own game is in no list, so nothing is removed for it.
            if (currentRankedGames.Count > 0)
            {
                currentRankedGames.RemoveAt(joinCandidate);
            }
            JoinBestRankedGame();            
        }
        else
        {
            // Friend matches hand the failure to the friends handler instead of retrying.
            PlayFabHandler.Instance.friends.JoinFailed();
        }
    }

    ///PUBLIC
    #region MATCHMAKING
    public void JoinFriendGame(string friendID, string lobbyID)
    {
        // Resets the try counter and marks this client as a joiner, then asks the server to
        // validate the friend's lobby; OnGameValidated continues from there.
        Debug.Log("Trying to matchmake with " + friendID);
        this.friendID = friendID;
        this.currentLobby = lobbyID;
        currentJoinTries = 0;
        _isMaster = false;
        SetMatchType(MATCHTYPES.FRIEND);
        PlayFabHandler.Instance.Matchmake(this.currentLobby);
    }
    #endregion

    ///RECEIVE BACK    
    void OnPlayFabLogin(string userID, bool success)
    {
        // A failed login leaves everything unchanged and sends neither request.
        if(success)
        {
            playfabID = userID;
            GetPhotonAuthToken();
            PlayFabHandler.Instance.GetPlayerElo();
        }
    }

    void OnPhotonAuthReceived(string token)
    {
        photonToken = token;
        SetCustomAuth();
    }

    void OnGameRegistered(string lobbyID)
    {
        // The literal "ERROR" marks a failed registration and is ignored.
        if(lobbyID != "ERROR")
        {
            currentLobby = lobbyID;
            // This client now owns the game: heartbeats count from now, and matchmaking its own
            // lobby leads OnGameValidated to create the room.
            _isMaster = true;            
            _activeGameInstance = true;
            lastHeartBeat = Time.time;
            PlayFabHandler.Instance.Matchmake(this.currentLobby);
        }
    }

    /// <summary>
    /// The try counter is reset when a fresh list of ranked games arrives or a friend game is
    /// joined. From the second invalid result onward this client registers its own game instead
    /// of trying another.
    /// </summary>
    void OnGameValidated(bool valid)
    {
        currentJoinTries++;
        if (valid)
        {
            Debug.Log("Game validated! Match type: " + match_type);
            // In friend games the joiner enters the friend's room and the master creates it; in
            // ranked games the master creates a room tagged with its rank and others join.
            if (match_type == MATCHTYPES.FRIEND)
            {                
                if (!_isMaster)
                {
                    PhotonConnection.Instance.JoinFriendGame(this.currentLobby);
                }
                else
                {
                    PhotonConnection.Instance.CreateFriendRoom(this.currentLobby);
                }
            }
            else
            {
                if (_isMaster)
                {
                    PhotonConnection.Instance.CreateRoom(this.currentLobby, current_rank);
                }
                else
                {
                    PhotonConnection.Instance.JoinRankedGame(this.currentLobby);
                }
            }
        }
        else
        {
            if (currentJoinTries < 2)
            {
                JoinRoomFailed();
            }
            else
            {
                Debug.Log("Run out of join tries, creating own game");
               // The registration result returns through OnGameRegistered.
               PlayFabHandler.Instance.RegisterGameFromServer(PhotonNetwork.ServerAddress, PhotonConnection.Instance.GetRegion(), false, string.Empty);
            }            
        }
    }

    void OnPlayerEloReceived(int eloReceive)
    {
        //Check to ensure players don't have lower than 1000        
        if(eloReceive < 1000)
        {
            eloReceive = 1000;
        }
        current_elo = eloReceive;
        // The rank is recomputed only here, from the Elo received from the server.
        CalculateRank();
    }    

    private void OnHostJoinedRoom()
    {
        Debug.Log("Closing room for matchmaking");
        // When PhotonConnection raises onHostJoinedRoom, the lobby is marked closed on the server
        // so it stops being offered for matchmaking.
        PlayFabHandler.Instance.SetRoomState(currentLobby, false);
    }

    void OnMasterLeftRoom()
    {
        Debug.Log("is master: " + _isMaster);
        // Only the master deregisters the game, but every client stops counting as an active game
        // instance.
        if(_isMaster)
        {            
            PlayFabHandler.Instance.DeregisterGameFromServer(currentLobby);
            currentLobby = string.Empty;
            _isMaster = false;
        }
        _activeGameInstance = false;
    }

    ///Async methods
    void OnGamesReceived(List<RankedGameInfo> games)
    {
        // Copies the incoming list, so removing failed candidates does not change the caller's
        // list.
        currentRankedGames = new List<RankedGameInfo>(games);
        
        if (currentRankedGames.Count > 0)
        {
            currentJoinTries = 0;
            JoinBestRankedGame();
        }
        else
        {
            // With no games to join, this client registers its own game if Photon is connected,
            // and otherwise connects first.
            joinCandidate = 0;
            Debug.Log("No current ranked games being played in this region, creating room");
            if (PhotonConnection.Instance.IsConnected())
            {
                PlayFabHandler.Instance.RegisterGameFromServer(PhotonNetwork.ServerAddress, PhotonConnection.Instance.GetRegion(), false, string.Empty);
            }
            else
            {
                PhotonConnection.Instance.Connect();
            }
        }
    }
}
