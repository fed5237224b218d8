/*
 * Callers subscribe by setting the static Action fields, and Raise drops any result whose field is
 * null, so a reply that arrives before anyone subscribes is lost. The two device link calls, the
 * Facebook unlink and the public data update return no data and only fire onResponseReceived; the
 * other calls pass on their typed result. Init has to run before a login, since both login
 * requests copy PlayFabSettings.TitleId. Replies are not matched to requests: two requests that
 * share a handler, such as the friend and global leaderboards, cannot be told apart by their
 * answers.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Thin layer over the PlayFab client API. Each method sends one request and raises one event with
/// the result; every error raises onPlayFabError. lastRequest names the last request sent, for the
/// error log.
/// </summary>
public static class PlayFabManager
{
    /// <summary>
    /// Raised by both login methods; the result carries the profile and account info that
    /// ProfileAndAccount asks for.
    /// </summary>
    public static Action<LoginResult> onLoginSuccess;
    /// <summary>
    /// Fires with no payload for calls whose result is not used: the device link and unlink, the
    /// Facebook unlink and the public data update.
    /// </summary>
    public static Action onResponseReceived;
    /// <summary>
    /// Shared by every request; only lastRequest hints which one failed.
    /// </summary>
    public static Action<PlayFabError> onPlayFabError;
    public static Action<GetPlayerStatisticVersionsResult> onGetStatisticVersion;
    public static Action<GetPlayerStatisticsResult> onGetPlayerStatistics;
    public static Action<UpdatePlayerStatisticsResult> onPlayerStatisticUpdated;
    public static Action<GetLeaderboardResult> onGetLeaderboard;
    public static Action<UpdateUserTitleDisplayNameResult> onNameUpdated;
    public static Action<GetTitleDataResult> onGetTitleData;
    public static Action<LinkFacebookAccountResult> onFacebookAccountLinked;
    public static Action<GetPhotonAuthenticationTokenResult> onPhotonAuth;
    public static Action<CurrentGamesResult> onGetCurrentGames;
    public static Action<GetUserDataResult> onGetPlayerData;
    public static Action<GetPlayFabIDsFromFacebookIDsResult> onGetPlayFabIdFromFacebook;

    public static string lastRequest;

    public static void Init(string titleId)
    {
        PlayFabSettings.TitleId = titleId;
    }

    public static void LoginWithAndroidDeviceID()
    {
        // With CreateAccount true, an unknown device id gets a new account instead of an error, so
        // a first run on a device signs in without a separate registration step.
        PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest()
        {
            TitleId = PlayFabSettings.TitleId,
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            CreateAccount = true,
            InfoRequestParameters = ProfileAndAccount()
        }, r => Raise(onLoginSuccess, r), OnError("LoginWithAndroidDeviceID"));
    }

    public static void LoginWithFacebook(string accessToken, bool createAccount)
    {
        // With createAccount false, a Facebook user who has no PlayFab account gets onPlayFabError
        // instead of a new account.
        PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest()
        {
            TitleId = PlayFabSettings.TitleId,
            AccessToken = accessToken,
            CreateAccount = createAccount,
            InfoRequestParameters = ProfileAndAccount()
        }, r => Raise(onLoginSuccess, r), OnError("LoginWithFacebook"));
    }

    /// <summary>
    /// Forced, so the device moves here from an account it was linked to before.
    /// </summary>
    public static void LinkAndroidDevice()
    {
        PlayFabClientAPI.LinkAndroidDeviceID(new LinkAndroidDeviceIDRequest() { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier, ForceLink = true },
            r => Respond(), OnError("LinkAndroidDeviceID"));
    }

    public static void UnlinkAndroidDevice()
    {
        PlayFabClientAPI.UnlinkAndroidDeviceID(new UnlinkAndroidDeviceIDRequest() { AndroidDeviceId = SystemInfo.deviceUniqueIdentifier },
            r => Respond(), OnError("UnlinkAndroidDeviceID"));
    }

    public static void UnlinkFacebookAccount()
    {
        PlayFabClientAPI.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest(), r => Respond(), OnError("UnlinkFacebookAccount"));
    }

    /// <summary>
    /// Public, so other players (the account conflict check, friends) can read it.
    /// </summary>
    public static void UpdatePublicPlayerData(Dictionary<string, string> data)
    {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest() { Data = data, Permission = UserDataPermission.Public },
            r => Respond(), OnError("UpdateUserData"));
    }

    public static void GetStatisticVersion(string statisticName)
    {
        PlayFabClientAPI.GetPlayerStatisticVersions(new GetPlayerStatisticVersionsRequest() { StatisticName = statisticName },
            r => Raise(onGetStatisticVersion, r), OnError("GetPlayerStatisticVersions"));
    }

    public static void GetPlayerStatistics(string[] statisticNames)
    {
        PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest() { StatisticNames = new List<string>(statisticNames) },
            r => Raise(onGetPlayerStatistics, r), OnError("GetPlayerStatistics"));
    }

    public static void UpdatePlayerStatistic(string statisticName, int value)
    {
        // Sends one statistic per call; how the value combines with the stored one depends on the
        // statistic's aggregation setting on the server.
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest()
        {
            Statistics = new List<StatisticUpdate>() { new StatisticUpdate() { StatisticName = statisticName, Value = value } }
        }, r => Raise(onPlayerStatisticUpdated, r), OnError("UpdatePlayerStatistics"));
    }

    public static void GetLeaderboard(string statisticName, int startPosition, int maxResults, bool friendsOnly)
    {
        // Both branches raise onGetLeaderboard with the same result type; the friends list also
        // includes Facebook friends through IncludeFacebookFriends.
        if (friendsOnly)
        {
            PlayFabClientAPI.GetFriendLeaderboard(new GetFriendLeaderboardRequest()
            {
                StatisticName = statisticName, StartPosition = startPosition, MaxResultsCount = maxResults, IncludeFacebookFriends = true
            }, r => Raise(onGetLeaderboard, r), OnError("GetFriendLeaderboard"));
        }
        else
        {
            PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest()
            {
                StatisticName = statisticName, StartPosition = startPosition, MaxResultsCount = maxResults
            }, r => Raise(onGetLeaderboard, r), OnError("GetLeaderboard"));
        }
    }

    public static void UpdatePlayerName(string newName)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest() { DisplayName = newName },
            r => Raise(onNameUpdated, r), OnError("UpdateUserTitleDisplayName"));
    }

    public static void GetTitleData(string key)
    {
        // Asks for a single key; the reply's Data holds that key only when it is set on the title.
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest() { Keys = new List<string>() { key } },
            r => Raise(onGetTitleData, r), OnError("GetTitleData"));
    }

    public static void LinkFacebookAccount(string accessToken, bool forceLink)
    {
        // With forceLink true, the Facebook account moves over from whatever PlayFab account held
        // it; with false, that case is an error.
        PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest() { AccessToken = accessToken, ForceLink = forceLink },
            r => Raise(onFacebookAccountLinked, r), OnError("LinkFacebookAccount"));
    }

    public static void GetPhotonAuthToken(string photonAppId)
    {
        PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest() { PhotonApplicationId = photonAppId },
            r => Raise(onPhotonAuth, r), OnError("GetPhotonAuthenticationToken"));
    }

    /// <summary>
    /// Games of the mode in the region this client plays Photon in.
    /// </summary>
    public static void GetCurrentGames(string gameMode)
    {
        // The region is read from PhotonConnection.Instance, so that object must already exist;
        // games in other regions are not listed.
        PlayFabClientAPI.GetCurrentGames(new CurrentGamesRequest() { Region = PhotonConnection.Instance.GetRegion(), GameMode = gameMode },
            r => Raise(onGetCurrentGames, r), OnError("GetCurrentGames"));
    }

    public static void GetPlayFabIdFromFacebook(string facebookId)
    {
        // Wraps the single id in a list; the reply maps it to a PlayFab id when one is linked.
        PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(new GetPlayFabIDsFromFacebookIDsRequest() { FacebookIDs = new List<string>() { facebookId } },
            r => Raise(onGetPlayFabIdFromFacebook, r), OnError("GetPlayFabIDsFromFacebookIDs"));
    }

    public static void GetPublicPlayerData(List<string> keys, string playFabId)
    {
        // With PlayFabId set to another player, only keys stored with Public permission come back,
        // which is how UpdatePublicPlayerData writes them.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest() { Keys = keys, PlayFabId = playFabId },
            r => Raise(onGetPlayerData, r), OnError("GetUserData"));
    }

    static GetPlayerCombinedInfoRequestParams ProfileAndAccount()
    {
        // Makes the login reply include the player profile and account info, so no second request
        // is needed for them.
        return new GetPlayerCombinedInfoRequestParams() { GetPlayerProfile = true, GetUserAccountInfo = true };
    }

    static void Raise<T>(Action<T> handler, T result)
    {
        if (handler != null)
            handler.Invoke(result);
    }

    static void Respond()
    {
        if (onResponseReceived != null)
            onResponseReceived.Invoke();
    }

    static Action<PlayFabError> OnError(string request)
    {
        // Runs when the request is made, not when it fails, so lastRequest names the latest
        // request started rather than the one that errored.
        lastRequest = request;
        return error => Raise(onPlayFabError, error);
    }
}
