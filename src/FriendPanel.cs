using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friend list window.
/// </summary>
public class FriendPanel : MonoBehaviour
{
    public Text nameText;
    public GameObject onlineMark;
    public Button joinButton;
    public RawImage picture;
    public GameObject errorMark;

    public void UpdateOnlineStatus(bool online)
    {
        onlineMark.SetActive(online);
    }

    public void UpdateJoin(bool canJoin)
    {
        joinButton.gameObject.SetActive(canJoin);
    }

    public void SetPic(Texture2D pic)
    {
        picture.texture = pic;
    }

    /// <summary>
    /// Only shows the mark; nothing in this class hides it again.
    /// </summary>
    public void FriendDataError()
    {
        errorMark.SetActive(true);
    }
}
