// Stand-in for Photon Unity Networking (classic PUN 1.x): the client. It works on PhotonServer's
// shared state, polls it from a hidden object kept across scenes and sends callbacks on the next frame.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class PhotonNetwork
{
    /// <summary>Setting PHOTON_APP_ID.</summary>
    public static ServerSettings PhotonServerSettings = new ServerSettings { AppID = Environment.GetEnvironmentVariable("PHOTON_APP_ID") ?? "local-app" };
    internal static PhotonServer.RoomData joined;
    static GameObject poller;
    static Timer keepAlive;

    /// <summary>Setting PHOTON_ADDRESS: "host:port", with a 4-digit port.</summary>
    public static string ServerAddress { get { return Environment.GetEnvironmentVariable("PHOTON_ADDRESS") ?? "127.0.0.1:5055"; } }
    public static AuthenticationValues AuthValues { get; set; }
    public static string gameVersion { get; set; }
    public static PhotonPlayer player { get; } = new PhotonPlayer { NickName = "" };
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static bool connected { get; private set; }
    public static bool inRoom { get { return joined != null; } }
    public static Room room { get { return joined == null ? null : new Room(joined); } }
    public static bool isMasterClient { get { return player.IsMasterClient; } }
    public static List<FriendInfo> Friends { get; private set; }

    public static PhotonPlayer[] otherPlayers
    {
        get { return joined == null ? new PhotonPlayer[0] : joined.players.FindAll(m => m.user != player.UserId).ConvertAll(Player).ToArray(); }
    }

    /// <summary>Connects as AuthValues.UserId, else its "username" parameter, else playerName.</summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected) return false;
        // The version is stored, but rooms here are not kept apart by it, whereas PUN lets only
        // clients with the same game version meet.
        PhotonNetwork.gameVersion = gameVersion;
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Post("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            Post("OnDisconnectedFromPhoton");
            return true;
        }
        string id = AuthValues == null ? null : AuthValues.UserId ?? AuthValues.Parameter("username");
        player.UserId = !string.IsNullOrEmpty(id) ? id : !string.IsNullOrEmpty(playerName) ? playerName : Guid.NewGuid().ToString();
        PhotonServer.Change(s => PhotonServer.Seen(PhotonServer.Drop(s, player.UserId), player.UserId, false));
        connected = true;
        if (poller == null)
        {
            poller = new GameObject("PhotonMono", typeof(Poller));
            UnityEngine.Object.DontDestroyOnLoad(poller);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Drop();
        }
        // As PUN's fallback thread, this keeps the connection alive while no frames run.
        keepAlive = new Timer(_ => { if (connected) PhotonServer.Poll(player.UserId, null); }, null, 5000, 5000);
        Post("OnConnectedToMaster");
        return true;
    }

    public static void Disconnect()
    {
        if (!connected) return;
        Drop();
        Post("OnDisconnectedFromPhoton");
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        // The lobby argument is ignored here; in PUN it chooses the lobby in which the room is
        // listed.
        return Enter(roomName ?? Guid.NewGuid().ToString(), roomOptions ?? new RoomOptions(), "OnPhotonCreateRoomFailed");
    }

    public static bool JoinRoom(string roomName) { return Enter(roomName, null, "OnPhotonJoinRoomFailed"); }

    public static bool LeaveRoom()
    {
        if (joined == null) return false;
        PhotonServer.LeaveRoom(joined.name, player.UserId);
        // Only OnLeftRoom follows here, whereas PUN goes back to the master server after leaving a
        // room and calls OnConnectedToMaster (or OnJoinedLobby) again.
        Left();
        return true;
    }

    /// <summary>Fills Friends with who is connected now and in which room, then OnUpdatedFriendList.</summary>
    public static bool FindFriends(string[] friendsToFind)
    {
        if (!connected || friendsToFind == null || friendsToFind.Length == 0) return false;
        List<FriendInfo> found = PhotonServer.Change(s => new List<string>(friendsToFind).ConvertAll(id => new FriendInfo
        {
            UserId = id,
            IsOnline = s.users.ContainsKey(id),
            Room = s.rooms.Find(r => r.players.Exists(m => m.user == id))?.name ?? ""
        }));
        Engine.Post(() =>
        {
            Friends = found;
            Engine.Broadcast("OnUpdatedFriendList");
        });
        return true;
    }

    static bool Enter(string roomName, RoomOptions create, string failed)
    {
        if (!connected || joined != null) return false;
        int code = PhotonServer.Enter(roomName, player.UserId, playerName, false, create, out PhotonServer.RoomData r);
        string message = code == ErrorCode.GameIdAlreadyExists ? "A game with the specified id already exist." : code == ErrorCode.GameDoesNotExist
            ? "Game does not exist" : code == ErrorCode.GameClosed ? "Game closed" : "Game full";
        if (code != 0) Post(failed, (object)new object[] { (short)code, message });
        else
        {
            joined = r;
            player.ID = r.players.Find(m => m.user == player.UserId).id;
            if (create != null) Post("OnCreatedRoom");
            Post("OnJoinedRoom");
        }
        return true;
    }

    /// <summary>Runs the [PunRPC] methods of that name on the object of the PhotonView with that id.</summary>
    internal static void Deliver(int viewID, string method, object[] args)
    {
        foreach (GameObject go in Engine.Objects)
            if (Array.Exists(go.GetComponents<PhotonView>(), v => v.viewID == viewID))
            {
                foreach (UnityEngine.MonoBehaviour b in go.GetComponents<UnityEngine.MonoBehaviour>())
                    if (Engine.FindMethod(b.GetType(), method, args.Length)?.IsDefined(typeof(PunRPC), false) == true) Engine.Send(b, method, args);
                return;
            }
        Debug.LogWarning("RPC " + method + " for viewID " + viewID + ", which no PhotonView has");
    }

    static void Poll()
    {
        List<PhotonServer.Message> mail = new List<PhotonServer.Message>();
        PhotonServer.State s = PhotonServer.Poll(player.UserId, mail);
        if (s == null)
        {
            Disconnect();
            return;
        }
        PhotonServer.RoomData now = joined == null ? null : s.rooms.Find(r => r.name == joined.name && r.players.Exists(m => m.user == player.UserId));
        if (joined != null && now == null) Left();
        if (now == null) return;
        foreach (PhotonServer.Member m in joined.players) if (!now.players.Exists(x => x.id == m.id)) Post("OnPhotonPlayerDisconnected", Player(m));
        foreach (PhotonServer.Member m in now.players) if (!joined.players.Exists(x => x.id == m.id)) Post("OnPhotonPlayerConnected", Player(m));
        if (now.master != joined.master) Post("OnMasterClientSwitched", Player(now.players.Find(m => m.user == now.master)));
        joined = now;
        foreach (PhotonServer.Message msg in mail)
            if (msg.room == now.name) Engine.Post(() => Deliver(msg.viewID, msg.method, PhotonServer.Decode(msg.args)));
    }

    static void Left()
    {
        joined = null;
        player.ID = -1;
        Post("OnLeftRoom");
    }

    /// <summary>Leaves the room and goes offline on the server, with no callbacks.</summary>
    static void Drop()
    {
        if (!connected) return;
        connected = false;
        keepAlive.Dispose();
        PhotonServer.SetOnline(player.UserId, false);
        joined = null;
        player.ID = -1;
    }

    static PhotonPlayer Player(PhotonServer.Member m) { return new PhotonPlayer { NickName = m.nick, UserId = m.user, ID = m.id }; }

    static void Post(string message, params object[] args) { Engine.Post(() => Engine.Broadcast(message, args)); }

    /// <summary>The hidden poller: reads the shared state every quarter second of game time.</summary>
    class Poller : UnityEngine.MonoBehaviour
    {
        float next;

        void Update()
        {
            if (Time.time < next || !connected) return;
            next = Time.time + 0.25f;
            Poll();
        }

        void OnDestroy() { Drop(); }
    }
}
