using System;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent link to the Photon rooms that the PlayFab lobbies point at. A room is named after its
/// lobby. A room that has both players loads the match; leaving the match's room goes back Home.
/// </summary>
public class PhotonConnection : Photon.PunBehaviour
{
    public static PhotonConnection Instance;

    public static Action onMasterLeftRoom;
    public static Action onHostJoinedRoom;

    [SerializeField]
    Region region = Region.EUWest;
    [SerializeField]
    string gameVersion = "1.0";

    Action afterConnect;
    bool _wasMaster;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public Region GetRegion()
    {
        return region;
    }

    public bool IsRoomMaster()
    {
        return PhotonNetwork.inRoom && PhotonNetwork.isMasterClient;
    }

    public bool IsConnected()
    {
        return PhotonNetwork.connected;
    }

    /// <summary>
    /// Called by a ranked search that found no game while Photon was not connected; once connected,
    /// that search goes on and registers its own game.
    /// </summary>
    public void Connect()
    {
        WhenConnected(() => PlayFabHandler.Instance.RegisterGameFromServer(PhotonNetwork.ServerAddress, region, false, string.Empty));
    }

    /// <summary>
    /// The friend polling asks who is online, which needs a connected client.
    /// </summary>
    public void FindFriends(string[] ids)
    {
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings(gameVersion);
        }
        PhotonNetwork.FindFriends(ids);
    }

    public void CreateRoom(string lobby, ELO_RANK rank)
    {
        Debug.Log("Creating " + rank + " room " + lobby);
        Create(lobby);
    }

    public void JoinRankedGame(string lobby)
    {
        Join(lobby);
    }

    public void CreateFriendRoom(string lobby)
    {
        Create(lobby);
    }

    public void JoinFriendGame(string lobby)
    {
        Join(lobby);
    }

    /// <summary>
    /// The opponent is in the room.
    /// </summary>
    public bool UserFoundOpp()
    {
        return PhotonNetwork.inRoom && PhotonNetwork.room.PlayerCount == 2;
    }

    void Create(string lobby)
    {
        WhenConnected(() => PhotonNetwork.CreateRoom(lobby, new RoomOptions() { MaxPlayers = 2 }, TypedLobby.Default));
    }

    void Join(string lobby)
    {
        WhenConnected(() => PhotonNetwork.JoinRoom(lobby));
    }

    /// <summary>
    /// Runs the action now when connected, or connects and runs it once connected.
    /// </summary>
    void WhenConnected(Action action)
    {
        if (PhotonNetwork.connected)
        {
            action();
        }
        else
        {
            afterConnect = action;
            PhotonNetwork.ConnectUsingSettings(gameVersion);
        }
    }

    public override void OnConnectedToMaster()
    {
        if (afterConnect != null)
        {
            Action action = afterConnect;
            afterConnect = null;
            action();
        }
    }

    public override void OnJoinedRoom()
    {
        _wasMaster = PhotonNetwork.isMasterClient;
        if (UserFoundOpp())
        {
            LoadMatch();
        }
    }

    /// <summary>
    /// The host's room has its opponent: the lobby is closed to matchmaking and the match starts.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (IsRoomMaster())
        {
            if (onHostJoinedRoom != null)
                onHostJoinedRoom.Invoke();
        }
        LoadMatch();
    }

    /// <summary>
    /// The match starts once; a player coming into a match already on keeps it going.
    /// </summary>
    void LoadMatch()
    {
        if (SceneManager.GetActiveScene().name != "MultiPlayerScene")
        {
            SceneManager.LoadScene("MultiPlayerScene");
        }
    }

    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        Debug.Log("Photon join failed: " + codeAndMsg[1]);
        PlayFabHandler.Instance.matchmaker.JoinRoomFailed();
    }

    /// <summary>
    /// The master left: this client when it was master, or the other player.
    /// </summary>
    public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        if (onMasterLeftRoom != null)
            onMasterLeftRoom.Invoke();
    }

    public override void OnLeftRoom()
    {
        if (_wasMaster && onMasterLeftRoom != null)
            onMasterLeftRoom.Invoke();
        _wasMaster = false;

        if (SceneManager.GetActiveScene().name == "MultiPlayerScene")
        {
            PlayerPrefs.SetInt("JustLeftGame", 1);
            SceneManager.LoadScene("Home");
        }
    }

    public override void OnUpdatedFriendList()
    {
        PlayFabHandler.Instance.PhotonFriendsUpdated();
    }
}
