using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's Facebook friends with accounts. While polling is on (Home), it asks every few
/// seconds for the friends' open games and for their online state in Photon. A friend hosting an
/// open game that expects this player gets that lobby as a challenge.
/// </summary>
public class PlayFabFriends
{
    const float pollInterval = 5f;

    List<PlayFabFacebookFriend> friendList;
    bool _pollOn;
    float lastPoll = -pollInterval;

    public PlayFabFriends()
    {
        PlayFabHandler.onGetFriendGames += OnFriendGamesReceived;
    }

    /// <summary>
    /// Switched on while logged in, it asks for the friends list, so Home's new rows get it.
    /// </summary>
    public void SetPollState(bool state)
    {
        _pollOn = state;
        if (state && PlayFabHandler.Instance.IsUserLogged())
        {
            PlayFabHandler.Instance.GetFriends();
        }
    }

    public bool CanPollFriendGames()
    {
        return _pollOn && friendList != null && friendList.Count > 0 && !PlayFabHandler.Instance.IsBusy()
            && Time.time - lastPoll >= pollInterval;
    }

    public void PollFriendGames()
    {
        lastPoll = Time.time;
        PlayFabHandler.Instance.GetFriendsGames();

        string[] ids = new string[friendList.Count];
        for (int i = 0; i < ids.Length; i++)
        {
            ids[i] = friendList[i].playFabID;
        }
        PhotonConnection.Instance.FindFriends(ids);
    }

    public void ResetFriendGames()
    {
        if (friendList == null) { return; }
        foreach (PlayFabFacebookFriend friend in friendList)
        {
            friend.ResetState();
        }
    }

    public void SetFriendList(List<PlayFabFacebookFriend> list)
    {
        friendList = list;
    }

    public void ClearFriends()
    {
        friendList = null;
    }

    public void UpdateFriendsFromPhoton()
    {
        if (friendList == null || PhotonNetwork.Friends == null) { return; }
        foreach (FriendInfo info in PhotonNetwork.Friends)
        {
            PlayFabFacebookFriend friend = friendList.Find(f => f.playFabID == info.UserId);
            if (friend != null)
            {
                friend.SetState(info.IsOnline);
            }
        }
    }

    /// <summary>
    /// Drops the challenges; those still open come back with the next poll.
    /// </summary>
    public void JoinFailed()
    {
        ResetFriendGames();
    }

    void OnFriendGamesReceived(List<FriendGameInfo> games)
    {
        if (friendList == null) { return; }
        foreach (PlayFabFacebookFriend friend in friendList)
        {
            FriendGameInfo game = games.Find(g => g.isOpen && g.masterId == friend.playFabID
                && g.GetExpectedUser() == PlayFabHandler.Instance.GetUserId());
            string lobby = game == null ? string.Empty : game.lobbyId;
            if (lobby != friend.GetLobby())
            {
                friend.SetLobby(lobby, game == null ? 0 : game.mode);
            }
        }
    }
}
