using UnityEngine;

/// <summary>
/// The online window's search and friend screens. Each Cancel or Exit closes the window it names
/// through AnimatorControler.CloseWindow, whose close rebuilds the menu status from the windows
/// still open.
/// </summary>
public class MultiplayerManagerV2 : MonoBehaviour
{
    public AnimatorControler animatorControler;
    public GameObject searchWindow;
    public GameObject friendListWindow;
    public GameObject friendProfileWindow;
    public GameObject challengeWindow;

    /// <summary>
    /// Leaves the room the search made or joined, so no opponent finds this player any more.
    /// </summary>
    public void CancelSearchOpponent()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        Close(searchWindow);
    }

    public void ExitFriendList()
    {
        Close(friendListWindow);
    }

    public void ExitFriendProfileView()
    {
        Close(friendProfileWindow);
    }

    public void CancelChallenge()
    {
        Close(challengeWindow);
    }

    void Close(GameObject window)
    {
        if (window.activeSelf)
        {
            animatorControler.CloseWindow(window);
        }
    }
}
