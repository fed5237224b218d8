using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Login, statistics, cloud saves, Facebook and matchmaking through PlayFabHandler as the game joins it, on the backend, Facebook and Photon stand-ins.</summary>
public class BackendTests : GameTest
{
    /// <summary>
    /// Registration data for a game in the Ranked2Goals mode that Games queries; the tests read the
    /// given rank back as Tags["RANK"].
    /// </summary>
    static object RankedGame(string rank)
    {
        return new { LobbyId = "Ranked2Goals", Region = Region.EUWest, IPAddress = "127.0.0.1", Port = "5055", RANK = "RANK", rank = rank };
    }

    /// <summary>Another device's player hosting a ranked game of that rank, with its Photon room open.</summary>
    static string OtherHostsRankedGame(string device, string rank, bool room = true)
    {
        string other = Backend.LoginDevice(device);
        string lobby = Backend.RegisterGame(other, RankedGame(rank));
        // With room false the game is registered but has no Photon room, so a join to it cannot
        // succeed.
        if (room) PhotonServer.CreateRoom(lobby, other);
        return lobby;
    }

    /// <summary>The player opens the online window and searches for a ranked game.</summary>
    static void SearchRanked()
    {
        Program.Do("click GameModeButton");
        Program.Do("click SearchButton");
    }

    static List<GameInfo> Games()
    {
        List<GameInfo> games = null;
        // The error callback does nothing, so a failed query leaves the result null.
        PlayFabClientAPI.GetCurrentGames(new CurrentGamesRequest() { GameMode = "Ranked2Goals" }, r => games = r.Games, e => { });
        Engine.Frame();
        return games;
    }

    [Fact]
    public void DeviceLoginGetsPhotonAuthAndIgnoresASecondLogin()
    {
        List<string> logins = new List<string>();
        // The event is static and subscribed before StartGame, so it also catches the game's first
        // login.
        PlayFabHandler.onLoginEvent += (id, ok) => logins.Add(id + ok);
        StartGame();
        Engine.Run(0.2f);
        string id = PlayFabHandler.Instance.GetUserId();
        Assert.Equal(Backend.LoginDevice("device-1"), id);
        // Exactly one entry, e.g. the id followed by "True", means the login event fired once and
        // reported success.
        Assert.Equal(new[] { id + true }, logins);
        Assert.Contains("username=" + id, PhotonNetwork.AuthValues.AuthGetParameters);
        Assert.Contains("token=" + PlayFabHandler.Instance.GetPhotonToken(), PhotonNetwork.AuthValues.AuthGetParameters);

        // A second login while already logged in must start no request, so the handler is not busy
        // afterwards.
        PlayFabHandler.Instance.PlayFabLogin();
        Assert.False(PlayFabHandler.Instance.IsBusy());
    }

    [Fact]
    public void FailedLoginReportsFalseAndStaysLoggedOut()
    {
        List<bool> logins = new List<bool>();
        PlayFabHandler.onLoginEvent += (id, ok) => logins.Add(ok);
        // Set before StartGame so the very first login fails.
        Application.internetReachability = NetworkReachability.NotReachable;
        StartGame();
        // No frames are run, yet the failure has already been reported by the time StartGame
        // returns.
        Assert.Equal(new[] { false }, logins);
        Assert.Equal(PLAYFABSTATE.LOGGED_OUT, PlayFabHandler.Instance.GetState());

        // The Facebook login is offline as well and adds a second false.
        Program.Do("click FacebookLogin");
        Engine.Run(0.2f);
        Assert.Equal(new[] { false, false }, logins);
    }

    [Fact]
    public void TestingScreen()
    {
        StartGame();
        Text message = Find<Text>("PlayFabMessage");
        Program.Do("click TestVersion");
        // The version reads 0 because the backend holds no stored version.
        Assert.Equal("VERSION: 0", message.text);
        Program.Do("type ValueInput 42");
        Program.Do("click TestUpdateValue");
        Assert.Equal("VALUE UPDATED!", message.text);
        Program.Do("click TestValue");
        Assert.Equal("Statistic Value: 42", message.text);
        Program.Do("click TestLeaderboard");
        // The player is the only entry, so the leaderboard shows value 42 at position 0.
        Assert.Contains("Value: 42\nPosition: 0", message.text);
        Program.Do("type NameInput Ana");
        Program.Do("click TestName");
        Assert.Equal("New name: Ana", message.text);
        // The message is cleared, then the same name is sent again; even after 0.1 s the message
        // stays empty.
        message.text = "";
        Program.Do("click TestName");
        Engine.Run(0.1f);
        Assert.Equal("", message.text);
    }

    [Fact]
    public void TitleDataReachesItsListeners()
    {
        // Stored before the game starts; the listener gets the whole dictionary one frame after
        // the request.
        Backend.SetTitleData("News", "Cup final tonight");
        Dictionary<string, string> data = null;
        PlayFabHandler.onGetTitleData += d => data = d;
        StartGame();
        PlayFabHandler.Instance.GetTitleData("News");
        Engine.Frame();
        Assert.Equal("Cup final tonight", data["News"]);
    }

    [Fact]
    public void CloudSaveWritesPublicDataAndOnlyPublicRecordsComeBack()
    {
        StartGame();
        MultiplayerParams.Instance.ModifyUserCoins(300);
        PlayerDataUpdater.UpdateFullData();
        Engine.Run(0.1f);
        // A private record written straight to the backend must not come back, so only the three
        // public keys appear.
        Backend.SetUserData(PlayFabHandler.Instance.GetUserId(), "Gear", "{}", UserDataPermission.Private);
        Dictionary<string, string> data = null;
        PlayFabHandler.onPlayerDataReceived += d => data = d;
        PlayFabHandler.Instance.GetFullPlayerData();
        Engine.Frame();
        // The keys are sorted, so the check does not depend on the order the backend returns them
        // in.
        Assert.Equal(new[] { "Data", "Energy", "Levels" }, data.Keys.OrderBy(k => k));
        Assert.Equal(300, JsonUtility.FromJson<PlayFabData>(data["Data"]).coin);
    }

    [Fact]
    public void LoggedOutUserDataStaysInTheLocalSave()
    {
        Application.internetReachability = NetworkReachability.NotReachable;
        StartGame();
        MultiplayerParams.Instance.ModifyUserCoins(80);
        PlayerDataUpdater.UpdateUserData();
        // While offline, user data goes to PlayerPrefs under LocalUser and can be read back at
        // once, with no frame run.
        Assert.Equal(80, JsonUtility.FromJson<UserData>(PlayerPrefs.GetString("LocalUser")).coin);
    }

    [Fact]
    public void FacebookLinksWhileLoggedInAndLogoutLinksTheDeviceBack()
    {
        // Facebook id, display name and friend ids separated by colons, the form
        // StartWithFriendBen also uses.
        FB.User = "fb-ana:Ana:fb-ben";
        StartGame();
        string id = PlayFabHandler.Instance.GetUserId();
        List<bool> linked = new List<bool>();
        PlayFabHandler.onFacebookAccountLinked += ok => linked.Add(ok);
        Program.Do("click FacebookLogin");
        Engine.Run(0.2f);
        Assert.Equal(new[] { true }, linked);
        Assert.Equal(id, FacebookOwner("fb-ana"));

        Program.Do("click FacebookLogout");
        Engine.Run(0.2f);
        // After logout the Facebook id has no owner, device-1 logs into the same account as
        // before, and friend games are no longer polled.
        Assert.Null(FacebookOwner("fb-ana"));
        Assert.Equal(id, Backend.LoginDevice("device-1"));
        Assert.False(PlayFabHandler.Instance.friends.CanPollFriendGames());
    }

    [Fact]
    public void FacebookLoginWhileLoggedOutLogsInThroughFacebook()
    {
        string owner = Backend.LoginDevice("old-phone");
        // The Facebook id belongs to another device's account.
        Backend.LinkFacebook(owner, "fb-ana");
        FB.User = "fb-ana:Ana:";
        // Starting offline makes the device login fail; the connection returns before the click,
        // so the Facebook login reaches the old phone's account.
        Application.internetReachability = NetworkReachability.NotReachable;
        StartGame();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Program.Do("click FacebookLogin");
        Engine.Run(0.2f);
        Assert.True(PlayFabHandler.Instance.IsUserLogged());
        Assert.Equal(owner, PlayFabHandler.Instance.GetUserId());
    }

    static string FacebookOwner(string facebookId)
    {
        // Stays null when no account is linked to the Facebook id or no callback runs in the
        // frame.
        string owner = null;
        PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(new GetPlayFabIDsFromFacebookIDsRequest() { FacebookIDs = new List<string>() { facebookId } },
            r => owner = r.Data.Select(p => p.PlayFabId).FirstOrDefault(), e => { });
        Engine.Frame();
        return owner;
    }

    [Fact]
    public void DeleteUserRemovesTheAccount()
    {
        StartGame();
        string id = PlayFabHandler.Instance.GetUserId();
        Program.Do("click DeleteAccount");
        Engine.Run(0.1f);
        // Logging in on device-1 again creates a new account, because the old one is gone.
        Assert.NotEqual(id, Backend.LoginDevice("device-1"));
    }

    [Fact]
    public void RankedSearchWithNoGameRegistersConnectsAndHostsTheRoomOfTheStoredRank()
    {
        // A rating of 2600 lies between the thresholds 2500 and 3500 checked in
        // RankFollowsTheRatingThresholds, so the registered game carries PLATINUM.
        Backend.SetUserData(Backend.LoginDevice("device-1"), "ELO", "2600");
        StartGame();
        SearchRanked();
        Engine.Run(0.3f);
        // Single also proves this player's game is the only one registered.
        GameInfo game = Games().Single();
        // The creator is the first of the game's players and hosts the room as master client.
        Assert.Equal(PlayFabHandler.Instance.GetUserId(), game.PlayerUserIds[0]);
        Assert.Equal("PLATINUM", game.Tags["RANK"]);
        Assert.True(PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
        Assert.Equal(game.LobbyID, PhotonNetwork.room.Name);
    }

    [Fact]
    public void RankedSearchJoinsTheOpenGameAndTheMatchLoads()
    {
        string lobby = OtherHostsRankedGame("device-2", "BRONZE");
        StartGame();
        SearchRanked();
        // 0.5 s covers the search, the join and the loading of the match scene.
        Engine.Run(0.5f);
        Assert.Equal(lobby, PhotonNetwork.room.Name);
        Assert.Equal("MultiPlayerScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RankedSortPrefersOwnRankThenShortestRunAndAFailedJoinTriesTheNext()
    {
        OtherHostsRankedGame("device-2", "GOLD");
        string own = OtherHostsRankedGame("device-3", "BRONZE", false);
        StartGame();
        SearchRanked();
        Engine.Run(0.5f);
        // The player appears in the roomless BRONZE game's player list, yet ends up in the GOLD
        // room. So the BRONZE game was matched first and the GOLD game was tried after its join
        // failed.
        Assert.Contains(PlayFabHandler.Instance.GetUserId(), Games().Single(g => g.LobbyID == own).PlayerUserIds);
        Assert.Equal("GOLD", Games().Single(g => g.LobbyID == PhotonNetwork.room.Name).Tags["RANK"]);
    }

    [Fact]
    public void MatchmakeWithNoTicketReportsAnErrorAndTriesTheNextGame()
    {
        string full = OtherHostsRankedGame("device-2", "BRONZE");
        // With device-3 also in the BRONZE lobby, matching into it fails: exactly one UnknownError
        // is reported, and the SILVER game is joined.
        Backend.AddToLobby(Backend.LoginDevice("device-3"), full);
        string next = OtherHostsRankedGame("device-4", "SILVER");
        List<PlayFabErrorCode> errors = new List<PlayFabErrorCode>();
        PlayFabHandler.onPlayFabError += e => errors.Add(e);
        StartGame();
        SearchRanked();
        Engine.Run(0.5f);
        Assert.Equal(new[] { PlayFabErrorCode.UnknownError }, errors);
        Assert.Equal(next, PhotonNetwork.room.Name);
    }

    [Fact]
    public void InvalidTicketTriesTheNextGameAndTheSecondRegistersItsOwn()
    {
        string first = OtherHostsRankedGame("device-2", "BRONZE");
        string second = OtherHostsRankedGame("device-3", "SILVER");
        StartGame();
        SearchRanked();
        // The first game is removed right after the search starts and the second after 0.04 s, so
        // neither can be joined. With no game left, the player registers and hosts its own.
        Backend.DeregisterGame(first);
        Engine.Run(0.04f);
        Backend.DeregisterGame(second);
        Engine.Run(0.3f);
        GameInfo own = Games().Single();
        Assert.Equal(PlayFabHandler.Instance.GetUserId(), own.PlayerUserIds[0]);
        Assert.Equal(own.LobbyID, PhotonNetwork.room.Name);
    }

    [Fact]
    public void OwnGameFailingItsFirstValidationSearchesAgain()
    {
        StartGame();
        bool first = true;
        // The first lobby this player registers is removed at once, so its validation fails. The
        // search then registers a second game, which is the only one left and becomes the joined
        // room.
        PlayFabHandler.onRegisterGame += lobby => { if (first) Backend.DeregisterGame(lobby); first = false; };
        SearchRanked();
        Engine.Run(0.5f);
        Assert.Equal(Games().Single().LobbyID, PhotonNetwork.room.Name);
    }

    [Fact]
    public void RankFollowsTheRatingThresholds()
    {
        StartGame();
        string id = PlayFabHandler.Instance.GetUserId();
        // Stores a rating, has the handler fetch it, and reads the rank after one frame.
        string Rank(int elo)
        {
            Backend.SetUserData(id, "ELO", elo.ToString());
            PlayFabHandler.Instance.GetPlayerElo();
            Engine.Frame();
            return PlayFabHandler.Instance.matchmaker.GetRank();
        }
        Assert.Equal("BRONZE", Rank(700));
        Assert.Equal("SILVER", Rank(1500));
        // 2499 is still GOLD and 2500 already PLATINUM, so each threshold counts as part of the
        // higher rank.
        Assert.Equal("GOLD", Rank(2499));
        Assert.Equal("PLATINUM", Rank(2500));
        Assert.Equal("DIAMOND", Rank(3500));
    }

    [Fact]
    public void HeartbeatWhileMasterAndTheLobbyClosesAndGoesWithTheHost()
    {
        StartGame();
        SearchRanked();
        Engine.Run(0.3f);
        string lobby = PhotonNetwork.room.Name;
        System.IO.StringWriter log = new System.IO.StringWriter();
        // Console output is captured for 46 s to catch the heartbeat message, then restored to
        // standard output with AutoFlush on.
        System.Console.SetOut(log);
        Engine.Run(46);
        System.Console.SetOut(new System.IO.StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Contains("Refreshing game heartbeat", log.ToString());
        // A second player joining the hosted room makes the listed game Closed, and the game
        // disappears once the host leaves.
        PhotonServer.JoinRoom(lobby, Backend.LoginDevice("device-2"));
        Engine.Run(0.5f);
        Assert.Equal(GameInstanceState.Closed, Games().Single().GameServerStateEnum);
        PhotonNetwork.LeaveRoom();
        Engine.Run(0.2f);
        Assert.Empty(Games());
    }

    /// <summary>This device's player and Ben are Facebook friends with accounts; the game starts.</summary>
    static string StartWithFriendBen()
    {
        FB.User = "fb-ana:Ana:fb-ben";
        string ben = Backend.LoginDevice("device-2");
        // Each account is linked to its own Facebook id and lists the other player's id as a
        // friend.
        Backend.LinkFacebook(ben, "fb-ben", "fb-ana");
        Backend.SetDisplayName(ben, "Ben");
        Backend.LinkFacebook(Backend.LoginDevice("device-1"), "fb-ana", "fb-ben");
        StartGame();
        return ben;
    }

    static string BenChallenges(string ben)
    {
        // Ben's game names this player's id and carries no ranked lobby or rank.
        return Backend.RegisterGame(ben, new { Region = Region.EUWest, IPAddress = "127.0.0.1", Port = "5055", ExpectedFriend = "ExpectedFriend", id = PlayFabHandler.Instance.GetUserId(), Mode = "Mode", modeID = 1 });
    }

    [Fact]
    public void FriendsAreListedAndAChallengeIsShownAndJoined()
    {
        string ben = StartWithFriendBen();
        Engine.Run(0.1f);
        Assert.Equal("Ben", Find<Text>("FriendName0").text);
        // Only one friend exists, so the second row stays hidden.
        Assert.False(SceneFile.Named("FriendRow1").activeSelf);

        string lobby = BenChallenges(ben);
        PhotonServer.CreateRoom(lobby, ben);
        // 5.5 s of frames pass before the challenge and its join button are shown.
        Engine.Run(5.5f);
        Assert.Equal("Ben", Find<Text>("ChallengerName").text);
        Assert.True(SceneFile.Named("Online0").activeSelf);
        Assert.True(SceneFile.Named("Join0").activeSelf);

        Program.Do("click AcceptChallenge");
        Engine.Run(0.5f);
        Assert.Equal(lobby, PhotonNetwork.room.Name);
        Assert.Equal("MultiPlayerScene", SceneManager.GetActiveScene().name);

        // After leaving the match, the friend list shows Ben again.
        PhotonNetwork.LeaveRoom();
        Engine.Run(0.5f);
        Assert.Equal("Ben", Find<Text>("FriendName0").text);
    }

    [Fact]
    public void FailedFriendJoinClearsTheChallenge()
    {
        // Ben's game gets no Photon room, so accepting the challenge cannot join and must clear
        // it.
        BenChallenges(StartWithFriendBen());
        Engine.Run(5.5f);
        Program.Do("click AcceptChallenge");
        Engine.Run(0.5f);
        Assert.False(PhotonNetwork.inRoom);
        Assert.False(SceneFile.Named("Join0").activeSelf);
    }

    [Fact]
    public void EachFailedFriendValidationClearsTheChallengeAndRegistersNoGame()
    {
        string ben = StartWithFriendBen();
        for (int i = 0; i < 2; i++)
        {
            string lobby = BenChallenges(ben);
            Engine.Run(5.5f);
            Engine.Click("AcceptChallenge");
            // The challenger's game is removed right after accepting, so its validation fails each
            // round.
            Backend.DeregisterGame(lobby);
            Engine.Run(0.5f);
            Assert.False(SceneFile.Named("Join0").activeSelf);
        }
        // Neither failed round left a game of this player's own registered.
        Assert.Empty(Games());
    }
}
