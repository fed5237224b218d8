/*
 * Sets up the backend objects. For the first scene these are the PlayFab, Facebook and Photon
 * handlers. For Home they are a PlayFab test panel, Facebook buttons, a hidden four-row friend
 * list and a hidden challenge popup. Field values go in as name-value pairs after each Add, and
 * buttons bind to methods of components made just before them. HomeScreens later finds the friend
 * list window made here by name and turns it into an animated window, so this setup must come
 * first.
 */
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using static SceneFile;

public static partial class Scenes
{
    /// <summary>The game's PlayFab title, as set on PlayFabHandler in the first scene.</summary>
    public const string TitleId = "A1B2C";

    /// <summary>The backend's persistent objects: PlayFab with the title id, Facebook and Photon.</summary>
    static partial void InitializerBackend()
    {
        Add<PlayFabHandler>(Make("PlayFabHandler"), "titleId", TitleId);
        Add<FacebookManager>(Make("FacebookManager"));
        Add<PhotonConnection>(Make("PhotonConnection"), "region", Region.EUWest);
    }

    /// <summary>Home's backend screens: the testing screen, the friend list rows and the challenge popup.</summary>
    static partial void HomeBackend(GameObject canvas)
    {
        GameObject testing = Make("PlayFabTesting", canvas);
        Add<PlayfabTestingUIHandler>(testing, "playFabState", Label("PlayFabState", testing), "playFabMessage", Label("PlayFabMessage", testing),
            "valueInput", Add<InputField>(Make("ValueInput", testing)), "nameInput", Add<InputField>(Make("NameInput", testing)));
        // The component is fetched back so its methods exist for the buttons below.
        PlayfabTestingUIHandler ui = testing.GetComponent<PlayfabTestingUIHandler>();
        Button("TestLogin", testing, ui.ButtonLogin);
        Button("TestVersion", testing, ui.GetVersionButton);
        Button("TestValue", testing, ui.GetValueButton);
        Button("TestUpdateValue", testing, ui.UpdatePlayerStatistic);
        Button("TestLeaderboard", testing, ui.GetLeaderboardButton);
        Button("TestName", testing, ui.UpdateName);

        GameObject facebook = Make("FacebookButtons", canvas);
        Button("FacebookLogin", facebook, () => FacebookManager.Instance.Login());
        Button("FacebookLogout", facebook, () => FacebookManager.Instance.Logout());
        // The user id is read from PlayFabHandler at click time, not when the button is made, so
        // it deletes whichever account is current then.
        Button("DeleteAccount", canvas, () => PlayFabHandler.Instance.DeleteUser(PlayFabHandler.Instance.GetUserId()));

        GameObject list = Make("FriendListWindow", canvas, false);
        FriendPanel[] rows = new FriendPanel[4];
        for (int i = 0; i < rows.Length; i++)
        {
            GameObject row = Make("FriendRow" + i, list, false);
            // Each row gets its own numbered parts: a name label, a hidden online mark, a hidden
            // join button with no click action, a picture and a hidden error mark. Row 2's parts,
            // for example, all end in 2.
            rows[i] = Add<FriendPanel>(row, "nameText", Label("FriendName" + i, row), "onlineMark", Image("Online" + i, row, "online", false).gameObject,
                "joinButton", Button("Join" + i, row, null, false), "picture", Add<RawImage>(Make("Picture" + i, row)),
                "errorMark", Make("FriendError" + i, row, false));
        }

        GameObject popup = Make("ChallengePopup", canvas, false);
        // Both answers only hide the popup here, and the accept button is also handed to FriendUI.
        Button accept = Button("AcceptChallenge", popup, () => popup.SetActive(false));
        Button("DeclineChallenge", popup, () => popup.SetActive(false));
        Add<FriendUI>(Make("UIScripts"), "rows", rows, "challengePopup", popup, "challengerName", Label("ChallengerName", popup), "acceptButton", accept);
    }
}
