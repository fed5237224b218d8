// Stand-in for the PlayFab client SDK: the request and result models of the client API calls the
// game makes, as plain public fields (value types nullable where the SDK has them so).
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public enum Region { USCentral, USEast, EUWest, Singapore, Japan, Brazil, Australia }
    public enum GameInstanceState { Open, Closed }
    public enum UserDataPermission { Private, Public }
    /// <summary>
    /// The stub has only these five providers, numbered up from Unknown = 0. The SDK's enum lists
    /// many more, such as GameCenter and Steam, in another order, so an integer cast or one of
    /// those providers has no match here.
    /// </summary>
    public enum LoginIdentityProvider { Unknown, PlayFab, Custom, AndroidDevice, Facebook }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetPlayerProfile;
        public bool GetUserAccountInfo;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public PlayerProfileModel PlayerProfile;
        public UserAccountInfo AccountInfo;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public DateTime? LastLogin;
        public List<LinkedPlatformAccountModel> LinkedAccounts;
    }

    public class LinkedPlatformAccountModel
    {
        public LoginIdentityProvider? Platform;
        public string PlatformUserId;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowLastLogin;
        public bool ShowLinkedAccounts;
    }

    // Logins and links

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AndroidDeviceId;
        public string OS;
        public string AndroidDevice;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithFacebookRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AccessToken;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    /// <summary>
    /// The SDK's login result also carries a SessionTicket and other fields that this stub does not
    /// have, so code that reads them will not compile against it.
    /// </summary>
    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult : PlayFabResultCommon { }

    public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
    }

    public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon { }

    public class LinkFacebookAccountRequest : PlayFabRequestCommon
    {
        public string AccessToken;
        public bool? ForceLink;
    }

    public class LinkFacebookAccountResult : PlayFabResultCommon { }
    public class UnlinkFacebookAccountRequest : PlayFabRequestCommon { }
    public class UnlinkFacebookAccountResult : PlayFabResultCommon { }

    // Player data, statistics and leaderboards

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon { }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
        public string PlayFabId;
    }

    public class UserDataRecord
    {
        public string Value;
        public UserDataPermission? Permission;
        public DateTime LastUpdated;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class GetPlayerStatisticVersionsRequest : PlayFabRequestCommon
    {
        public string StatisticName;
    }

    public class PlayerStatisticVersion
    {
        public string StatisticName;
        public uint Version;
    }

    public class GetPlayerStatisticVersionsResult : PlayFabResultCommon
    {
        public List<PlayerStatisticVersion> StatisticVersions;
    }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<string> StatisticNames;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
        public uint Version;
    }

    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
    }

    public class GetFriendLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
        public bool? IncludeFacebookFriends;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int StatValue;
        public int Position;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    // Account, title data, friends

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class GetPhotonAuthenticationTokenRequest : PlayFabRequestCommon
    {
        public string PhotonApplicationId;
    }

    public class GetPhotonAuthenticationTokenResult : PlayFabResultCommon
    {
        public string PhotonCustomAuthenticationToken;
    }

    public class GetPlayFabIDsFromFacebookIDsRequest : PlayFabRequestCommon
    {
        public List<string> FacebookIDs;
    }

    public class FacebookPlayFabIdPair
    {
        public string FacebookId;
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromFacebookIDsResult : PlayFabResultCommon
    {
        public List<FacebookPlayFabIdPair> Data;
    }

    public class GetFriendsListRequest : PlayFabRequestCommon
    {
        public bool? IncludeFacebookFriends;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string TitleDisplayName;
        public PlayerProfileModel Profile;
    }

    public class GetFriendsListResult : PlayFabResultCommon
    {
        public List<FriendInfo> Friends;
    }

    // Matchmaking and cloud script

    public class CurrentGamesRequest : PlayFabRequestCommon
    {
        public Region? Region;
        public string GameMode;
    }

    public class GameInfo
    {
        public string LobbyID;
        public string GameMode;
        public Region? Region;
        public GameInstanceState? GameServerStateEnum;
        public Dictionary<string, string> Tags;
        public List<string> PlayerUserIds;
        /// <summary>Seconds since the game was registered.</summary>
        public uint RunTime;
    }

    public class CurrentGamesResult : PlayFabResultCommon
    {
        public int GameCount;
        public int PlayerCount;
        public List<GameInfo> Games;
    }

    public class MatchmakeRequest : PlayFabRequestCommon
    {
        public string LobbyId;
        public bool? StartNewIfNoneFound;
    }

    public class MatchmakeResult : PlayFabResultCommon
    {
        public string LobbyID;
        public string Ticket;
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public object FunctionResult;
        public ScriptExecutionError Error;
    }
}
