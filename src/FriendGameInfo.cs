/*
 * Holds what a client knows about a friend game: the lobby to join, its master, whether it is
 * open, a mode code that the constructor starts at 0 and SetMode changes, and an optional expected
 * user.
 */
using UnityEngine;

public class FriendGameInfo {
    //Lobby to join
    public string lobbyId;
    //Master of the lobby
    public string masterId;
    public bool isOpen;
    string expectedUser;

    //0 NONE 1 2GOALS 2 3GOALS
    public int mode;

    public FriendGameInfo(string lobbyId, string masterId, bool isOpen)
    {
        this.lobbyId = lobbyId;
        this.masterId = masterId;
        this.isOpen = isOpen;
        mode = 0;
    }

    public override string ToString()
    {
        return "Game " + lobbyId + " with master: " + masterId + " open?: " + isOpen;
    }

    public void SetExpectedUser(string user)
    {
        expectedUser = user;
    }

    /// <summary>
    /// Never returns null; an expected user that was never set comes back as an empty string.
    /// </summary>
    public string GetExpectedUser()
    {
        if(expectedUser != null)
        {
            return expectedUser;
        }
        return string.Empty;
    }

    public void SetMode(int mode)
    {
        this.mode = mode;
    }

}
