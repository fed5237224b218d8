// Stand-in for the PlayFab client SDK: settings, errors and the client API calls in callback form.
// Each call is answered by the title's backend stand-in (Backend) with the logged-in account, and
// its result or error comes on the next frame, as the SDK's do.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.Json
{
    /// <summary>A JSON object as the SDK hands out cloud script results.</summary>
    public class JsonObject : Dictionary<string, object> { }
}

namespace PlayFab
{
    /// <summary>
    /// Here the codes count up from Success = 0, while the SDK gives each code its own fixed
    /// number, so a code's integer value differs from the real one.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success,
        UnknownError,
        ConnectionError,
        InvalidParams,
        NotAuthenticated,
        AccountNotFound,
        LinkedAccountAlreadyClaimed,
        AccountAlreadyLinked,
        InvalidFacebookToken,
        NameNotAvailable,
        UnableToConnectToDatabase
    }

    public static class PlayFabSettings
    {
        public static string TitleId;
    }

    public class PlayFabRequestCommon { }

    public class PlayFabResultCommon
    {
        public object CustomData;
    }

    /// <summary>
    /// Unlike the SDK's error, this one has no CustomData, HttpCode or ErrorDetails, so the
    /// customData passed to a call never reaches the error callback.
    /// </summary>
    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport() { return Error + ": " + ErrorMessage; }
    }

    public static class PlayFabClientAPI
    {
        static string session;

        public static void ForgetAllCredentials() { session = null; }

        /// <summary>
        /// Every call in this stub ignores extraHeaders, while the SDK sends them with the request.
        /// The login calls also ignore request.TitleId, which the SDK uses when it is set, falling
        /// back to PlayFabSettings.TitleId only when it is not.
        /// </summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, r => { session = r.PlayFabId; resultCallback?.Invoke(r); }, errorCallback, customData, false,
                _ => Login(Backend.LoginDevice(request.AndroidDeviceId, request.CreateAccount == true, out bool created), created, request.InfoRequestParameters));
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, r => { session = r.PlayFabId; resultCallback?.Invoke(r); }, errorCallback, customData, false,
                _ => Login(Backend.LoginFacebook(request.AccessToken, request.CreateAccount == true, out bool created), created, request.InfoRequestParameters));
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => { Backend.LinkDevice(id, request.AndroidDeviceId, request.ForceLink == true); return new LinkAndroidDeviceIDResult(); });
        }

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => { Backend.UnlinkDevice(id, request.AndroidDeviceId ?? SystemInfo.deviceUniqueIdentifier); return new UnlinkAndroidDeviceIDResult(); });
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => { Backend.LinkFacebookToken(id, request.AccessToken, request.ForceLink == true); return new LinkFacebookAccountResult(); });
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => { Backend.UnlinkFacebook(id); return new UnlinkFacebookAccountResult(); });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                Backend.UpdateUserData(id, request.Data, request.Permission ?? UserDataPermission.Private);
                return new UpdateUserDataResult();
            });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetUserDataResult { Data = Backend.GetUserData(id, request.PlayFabId, request.Keys) });
        }

        public static void GetPlayerStatisticVersions(GetPlayerStatisticVersionsRequest request, Action<GetPlayerStatisticVersionsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetPlayerStatisticVersionsResult { StatisticVersions = Backend.GetStatisticVersions(request.StatisticName) });
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetPlayerStatisticsResult { Statistics = Backend.GetStatistics(id, request.StatisticNames) });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => { Backend.UpdateStatistics(id, request.Statistics); return new UpdatePlayerStatisticsResult(); });
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true,
                id => new GetLeaderboardResult { Leaderboard = Backend.GetLeaderboard(request.StatisticName, request.StartPosition, request.MaxResultsCount ?? 10, null, false) });
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true,
                id => new GetLeaderboardResult { Leaderboard = Backend.GetLeaderboard(request.StatisticName, request.StartPosition, request.MaxResultsCount ?? 10, id, request.IncludeFacebookFriends != false) });
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                Backend.SetDisplayName(id, request.DisplayName);
                return new UpdateUserTitleDisplayNameResult { DisplayName = request.DisplayName };
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetTitleDataResult { Data = Backend.GetTitleData(request.Keys) });
        }

        public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetPhotonAuthenticationTokenResult { PhotonCustomAuthenticationToken = Backend.NewPhotonToken(id) });
        }

        public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new GetPlayFabIDsFromFacebookIDsResult { Data = Backend.FacebookToPlayFab(request.FacebookIDs) });
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true,
                id => new GetFriendsListResult { Friends = Backend.GetFriends(id, request.IncludeFacebookFriends != false, request.ProfileConstraints ?? new PlayerProfileViewConstraints()) });
        }

        public static void GetCurrentGames(CurrentGamesRequest request, Action<CurrentGamesResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                List<GameInfo> games = Backend.GetCurrentGames(request.GameMode, request.Region);
                int players = 0;
                foreach (GameInfo g in games) players += g.PlayerUserIds.Count;
                return new CurrentGamesResult { Games = games, GameCount = games.Count, PlayerCount = players };
            });
        }

        public static void Matchmake(MatchmakeRequest request, Action<MatchmakeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id => new MatchmakeResult { LobbyID = request.LobbyId, Ticket = Backend.Matchmake(id, request.LobbyId) });
        }

        /// <summary>Runs one of the title's cloud script functions; a failing script gives result.Error.</summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(request, resultCallback, errorCallback, customData, true, id =>
            {
                ExecuteCloudScriptResult result = new ExecuteCloudScriptResult();
                try { result.FunctionResult = Backend.CloudScript(id, request.FunctionName, request.FunctionParameter); }
                catch (BackendException e) { result.Error = new ScriptExecutionError { Error = e.Script ?? "JavascriptException", Message = e.Message }; }
                return result;
            });
        }

        static LoginResult Login(string id, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            GetPlayerCombinedInfoResultPayload payload = null;
            if (info != null)
            {
                payload = new GetPlayerCombinedInfoResultPayload();
                if (info.GetPlayerProfile) payload.PlayerProfile = Backend.GetProfile(id, new PlayerProfileViewConstraints { ShowDisplayName = true });
                if (info.GetUserAccountInfo) payload.AccountInfo = new UserAccountInfo { PlayFabId = id };
            }
            return new LoginResult { PlayFabId = id, NewlyCreated = created, InfoResultPayload = payload };
        }

        /// <summary>Checks the connection, title id and session, asks the backend now and answers on the next frame.</summary>
        static void Call<T>(PlayFabRequestCommon request, Action<T> resultCallback, Action<PlayFabError> errorCallback, object customData, bool needsSession, Func<string, T> ask)
            where T : PlayFabResultCommon
        {
            T result = null;
            PlayFabError error = null;
            try
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                    throw new BackendException(PlayFabErrorCode.ConnectionError, "Cannot connect to the server");
                // Here a missing title id, or a call made before login, comes back as an error
                // callback on the next frame. The SDK instead throws a PlayFabException at once
                // from the call itself and never invokes the callback.
                if (string.IsNullOrEmpty(PlayFabSettings.TitleId))
                    throw new BackendException(PlayFabErrorCode.InvalidParams, "The title id is not set (PlayFabSettings.TitleId)");
                if (needsSession && session == null)
                    throw new BackendException(PlayFabErrorCode.NotAuthenticated, "This call needs a logged-in player");
                result = ask(session);
                result.CustomData = customData;
            }
            catch (BackendException e)
            {
                error = new PlayFabError { Error = e.Error, ErrorMessage = e.Message };
            }
            Engine.Post(() =>
            {
                if (error == null) resultCallback?.Invoke(result);
                else errorCallback?.Invoke(error);
            });
        }
    }
}
