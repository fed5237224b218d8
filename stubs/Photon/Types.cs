// Stand-in for Photon Unity Networking (classic PUN 1.x): the settings, values and behaviours that
// scripts name. Callbacks go by name to every behaviour that has the method.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnMasterClientSwitched(PhotonPlayer newMasterClient) { }
        public virtual void OnUpdatedFriendList() { }
    }
}

public class ServerSettings
{
    public string AppID;
}

public enum CustomAuthenticationType : byte { Custom = 0, Steam, Facebook, Oculus, PlayStation, Xbox, None = byte.MaxValue }

public class AuthenticationValues
{
    public CustomAuthenticationType AuthType { get; set; } = CustomAuthenticationType.None;
    public string AuthGetParameters { get; set; }
    public string UserId { get; set; }

    public void AddAuthParameter(string key, string value)
    {
        string and = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
        // A null value becomes an empty one here, whereas PUN passes it straight to
        // Uri.EscapeDataString, which throws on null.
        AuthGetParameters += and + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? "");
    }

    internal string Parameter(string key)
    {
        foreach (string pair in (AuthGetParameters ?? "").Split('&'))
            if (pair.StartsWith(Uri.EscapeDataString(key) + "=")) return Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1));
        return null;
    }
}

public class RoomOptions
{
    public byte MaxPlayers { get; set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
}

public class TypedLobby
{
    public string Name;
    public static readonly TypedLobby Default = new TypedLobby();
}

public enum DisconnectCause { ExceptionOnConnect, Exception, DisconnectByServerTimeout, DisconnectByClientTimeout, InvalidAuthentication }

/// <summary>
/// Only three targets exist here; PUN also has buffered ones such as AllBuffered and
/// OthersBuffered, and the ViaServer ones.
/// </summary>
public enum PhotonTargets { All, Others, MasterClient }

/// <summary>The codes in codeAndMsg[0] (a short) of the failed-room callbacks.</summary>
public static class ErrorCode
{
    public const int GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764, GameDoesNotExist = 32758;
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class PhotonPlayer
{
    public string NickName { get; set; }
    public string UserId { get; internal set; }
    /// <summary>The actor number in the room; -1 out of one.</summary>
    public int ID { get; internal set; } = -1;
    public bool IsMasterClient { get { return PhotonNetwork.inRoom && PhotonNetwork.joined.master == UserId; } }
}

public class Room
{
    readonly PhotonServer.RoomData data;
    internal Room(PhotonServer.RoomData data) { this.data = data; }
    public string Name { get { return data.name; } }
    public int PlayerCount { get { return data.players.Count; } }
    public int MaxPlayers { get { return data.maxPlayers; } }
    /// <summary>
    /// These are read only here; in PUN a client in the room can set IsOpen and IsVisible, and the
    /// change goes to the server.
    /// </summary>
    public bool IsOpen { get { return data.open; } }
    public bool IsVisible { get { return data.visible; } }
}

public class FriendInfo
{
    public string UserId { get; internal set; }
    public string Name { get { return UserId; } }
    public bool IsOnline { get; internal set; }
    public string Room { get; internal set; }
    public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    /// <summary>Set by the scene: the same object has the same id on every client.</summary>
    public int viewID;

    /// <summary>As in PUN, this client runs it at once for All (and MasterClient when it is the master).</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonServer.RoomData room = PhotonNetwork.joined;
        if (room == null)
        {
            Debug.LogError("RPC " + methodName + " while not in a room");
            return;
        }
        bool master = room.master == PhotonNetwork.player.UserId, toMaster = target == PhotonTargets.MasterClient;
        if (!toMaster || !master) PhotonServer.Send(room.name, PhotonNetwork.player.UserId, toMaster, viewID, methodName, parameters);
        if (target == PhotonTargets.All || toMaster && master) PhotonNetwork.Deliver(viewID, methodName, parameters ?? new object[0]);
    }
}
