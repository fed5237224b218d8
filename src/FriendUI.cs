using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The friend list rows and the challenge popup. Rows already sit in the window; each friend
/// received takes the next one and the rest are hidden.
/// </summary>
public class FriendUI : MonoBehaviour
{
    public FriendPanel[] rows;
    public GameObject challengePopup;
    public Text challengerName;
    public Button acceptButton;

    /// <summary>
    /// Subscribed only while enabled, so a list that arrives while the window is hidden is missed.
    /// </summary>
    void OnEnable()
    {
        PlayFabHandler.onFriendsListReceived += OnFriendsListReceived;
    }

    void OnDisable()
    {
        PlayFabHandler.onFriendsListReceived -= OnFriendsListReceived;
    }

    public void ShowChallengeNotification(PlayFabFacebookFriend friend)
    {
        challengerName.text = friend.playerName;
        acceptButton.onClick.RemoveAllListeners();
        acceptButton.onClick.AddListener(friend.TryJoinGame);
        challengePopup.SetActive(true);
    }

    public void ReturnFromOnline()
    {
        challengePopup.SetActive(false);
    }

    void OnFriendsListReceived(List<PlayFabFacebookFriend> friends)
    {
        // Friends beyond the row count are not shown, and unused rows are hidden.
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i].gameObject.SetActive(i < friends.Count);
            if (i < friends.Count)
            {
                rows[i].nameText.text = friends[i].playerName;
                // Cleared first so that a reused row does not also join its previous friend.
                rows[i].joinButton.onClick.RemoveAllListeners();
                rows[i].joinButton.onClick.AddListener(friends[i].TryJoinGame);
                rows[i].UpdateOnlineStatus(friends[i].IsOnline());
                // The join button shows only when the friend's lobby is not empty.
                rows[i].UpdateJoin(friends[i].GetLobby() != string.Empty);
                friends[i].SetUI(rows[i]);
            }
        }
    }
}
