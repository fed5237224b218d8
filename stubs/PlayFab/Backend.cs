// Stand-in for the title's backend behind the PlayFab client SDK: accounts, player data and
// statistics, title data, leaderboards, lobbies with matchmaker tickets and the title's cloud
// script functions. State is per title id, in memory and in a JSON file shared by every process:
// read before each request and written after each change, under a lock file. The public methods
// let a host or a test act as the title's admin or as another player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Facebook.Unity;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
    /// <summary>A request the backend refuses. Script names the error when a cloud script fails.</summary>
    public class BackendException : Exception
    {
        public readonly PlayFabErrorCode Error;
        public readonly string Script;

        public BackendException(PlayFabErrorCode error, string message, string script = null) : base(message)
        {
            Error = error;
            Script = script;
        }
    }

    public static class Backend
    {
        /// <summary>Setting PLAYFAB_BACKEND; by default save/backend.json under the working folder.</summary>
        public static string Path = Environment.GetEnvironmentVariable("PLAYFAB_BACKEND")
            ?? System.IO.Path.Combine(Environment.CurrentDirectory, "save", "backend.json");

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { Formatting = Formatting.Indented, Converters = { new StringEnumConverter() } };
        static readonly object gate = new object();
        static Dictionary<string, Title> titles = new Dictionary<string, Title>();
        static readonly TimeSpan LobbyTimeout = TimeSpan.FromSeconds(90);

        class Title
        {
            public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public Dictionary<string, uint> StatisticVersions = new Dictionary<string, uint>();
            public Dictionary<string, Lobby> Lobbies = new Dictionary<string, Lobby>();
            public Dictionary<string, string> Tickets = new Dictionary<string, string>();
        }

        class Account
        {
            public string Id, DisplayName, FacebookId, PhotonToken;
            public DateTime? LastLogin;
            public List<string> DeviceIds = new List<string>();
            public List<string> FacebookFriends = new List<string>();
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, StatisticValue> Statistics = new Dictionary<string, StatisticValue>();
        }

        class Lobby
        {
            public string Id, GameMode, Master, IPAddress, Port;
            public Region? Region;
            public GameInstanceState State;
            public Dictionary<string, string> Tags = new Dictionary<string, string>();
            public List<string> Players = new List<string>();
            public DateTime Registered, Heartbeat;
        }

        // Admin

        public static void SetTitleData(string key, string value)
        {
            Change(t => { if (value == null) t.Data.Remove(key); else t.Data[key] = value; });
        }

        // Accounts

        /// <summary>Logs in with a device id, creating the account if needed; returns the account id.</summary>
        public static string LoginDevice(string deviceId)
        {
            return LoginDevice(deviceId, true, out bool created);
        }

        internal static string LoginDevice(string deviceId, bool create, out bool created)
        {
            if (string.IsNullOrEmpty(deviceId)) throw Invalid("AndroidDeviceId is missing");
            return Login(a => a.DeviceIds.Contains(deviceId), a => a.DeviceIds.Add(deviceId), null, create, out created);
        }

        internal static string LoginFacebook(string token, bool create, out bool created)
        {
            FacebookUser user = Resolve(token);
            return Login(a => a.FacebookId == user.Id, a => a.FacebookId = user.Id, user.Friends, create, out created);
        }

        static string Login(Func<Account, bool> match, Action<Account> link, List<string> friends, bool create, out bool created)
        {
            bool made = false;
            string id = Run(true, t =>
            {
                Account a = t.Accounts.Values.FirstOrDefault(match);
                if (a == null)
                {
                    if (!create) throw new BackendException(PlayFabErrorCode.AccountNotFound, "No account is linked to this login");
                    a = new Account { Id = NewId(t.Accounts) };
                    t.Accounts[a.Id] = a;
                    link(a);
                    made = true;
                }
                if (friends != null) a.FacebookFriends = new List<string>(friends);
                a.LastLogin = DateTime.UtcNow;
                return a.Id;
            });
            created = made;
            return id;
        }

        internal static void LinkDevice(string playFabId, string deviceId, bool force)
        {
            if (string.IsNullOrEmpty(deviceId)) throw Invalid("AndroidDeviceId is missing");
            Change(t =>
            {
                Account me = Get(t, playFabId);
                Account other = t.Accounts.Values.FirstOrDefault(a => a != me && a.DeviceIds.Contains(deviceId));
                if (other != null && !force) throw new BackendException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This device is linked to another player");
                if (other != null) other.DeviceIds.Remove(deviceId);
                if (!me.DeviceIds.Contains(deviceId)) me.DeviceIds.Add(deviceId);
            });
        }

        internal static void UnlinkDevice(string playFabId, string deviceId)
        {
            Change(t => Get(t, playFabId).DeviceIds.Remove(deviceId));
        }

        /// <summary>Links a Facebook id (moving it from any other account) with the user's friend ids.</summary>
        public static void LinkFacebook(string playFabId, string facebookId, params string[] friends)
        {
            Change(t => Link(t, playFabId, facebookId, new List<string>(friends), true));
        }

        internal static void LinkFacebookToken(string playFabId, string token, bool force)
        {
            FacebookUser user = Resolve(token);
            Change(t => Link(t, playFabId, user.Id, user.Friends, force));
        }

        static void Link(Title t, string playFabId, string facebookId, List<string> friends, bool force)
        {
            Account me = Get(t, playFabId);
            Account other = t.Accounts.Values.FirstOrDefault(a => a != me && a.FacebookId == facebookId);
            if (other != null && !force) throw new BackendException(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Facebook account is linked to another player");
            if (me.FacebookId != null && me.FacebookId != facebookId) throw new BackendException(PlayFabErrorCode.AccountAlreadyLinked, "This player has another Facebook account linked");
            if (other != null)
            {
                other.FacebookId = null;
                other.FacebookFriends.Clear();
            }
            me.FacebookId = facebookId;
            me.FacebookFriends = new List<string>(friends);
        }

        internal static void UnlinkFacebook(string playFabId)
        {
            Change(t =>
            {
                Account me = Get(t, playFabId);
                me.FacebookId = null;
                me.FacebookFriends.Clear();
            });
        }

        public static void SetDisplayName(string playFabId, string name)
        {
            // Only an empty name is refused here; PlayFab also requires a display name of 3 to 25
            // characters.
            if (string.IsNullOrEmpty(name)) throw Invalid("DisplayName is missing");
            Change(t =>
            {
                Account me = Get(t, playFabId);
                if (t.Accounts.Values.Any(a => a != me && string.Equals(a.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
                    throw new BackendException(PlayFabErrorCode.NameNotAvailable, "The name " + name + " is taken");
                me.DisplayName = name;
            });
        }

        internal static string NewPhotonToken(string playFabId)
        {
            return Run(true, t => Get(t, playFabId).PhotonToken = Guid.NewGuid().ToString("N"));
        }

        internal static void DeleteAccount(string playFabId)
        {
            Change(t => t.Accounts.Remove(Get(t, playFabId).Id));
        }

        // Player data, statistics, title data

        public static void SetUserData(string playFabId, string key, string value, UserDataPermission permission = UserDataPermission.Public)
        {
            // The permission defaults to Public here, whereas PlayFab's UpdateUserData writes
            // Private records when no permission is given.
            UpdateUserData(playFabId, new Dictionary<string, string> { { key, value } }, permission);
        }

        internal static void UpdateUserData(string playFabId, Dictionary<string, string> data, UserDataPermission permission)
        {
            Change(t =>
            {
                Account me = Get(t, playFabId);
                foreach (KeyValuePair<string, string> kv in data ?? new Dictionary<string, string>())
                {
                    if (kv.Value == null) me.Data.Remove(kv.Key);
                    else me.Data[kv.Key] = new UserDataRecord { Value = kv.Value, Permission = permission, LastUpdated = DateTime.UtcNow };
                }
            });
        }

        /// <summary>The records of the target (null or empty = the caller); another player's Public ones only.</summary>
        internal static Dictionary<string, UserDataRecord> GetUserData(string caller, string target, List<string> keys)
        {
            return Run(false, t =>
            {
                Account a = Get(t, string.IsNullOrEmpty(target) ? caller : target);
                return a.Data.Where(kv => Wanted(keys, kv.Key) && (a.Id == caller || kv.Value.Permission == UserDataPermission.Public))
                    .ToDictionary(kv => kv.Key, kv => new UserDataRecord { Value = kv.Value.Value, Permission = kv.Value.Permission, LastUpdated = kv.Value.LastUpdated });
            });
        }

        internal static List<PlayerStatisticVersion> GetStatisticVersions(string name)
        {
            if (string.IsNullOrEmpty(name)) throw Invalid("StatisticName is missing");
            return Run(false, t =>
            {
                List<PlayerStatisticVersion> list = new List<PlayerStatisticVersion>();
                for (uint v = 0; v <= Version(t, name); v++) list.Add(new PlayerStatisticVersion { StatisticName = name, Version = v });
                return list;
            });
        }

        internal static List<StatisticValue> GetStatistics(string playFabId, List<string> names)
        {
            return Run(false, t => Get(t, playFabId).Statistics.Values
                .Where(s => Wanted(names, s.StatisticName) && s.Version == Version(t, s.StatisticName))
                .Select(s => new StatisticValue { StatisticName = s.StatisticName, Value = s.Value, Version = s.Version }).ToList());
        }

        internal static void UpdateStatistics(string playFabId, List<StatisticUpdate> updates)
        {
            Change(t =>
            {
                Account me = Get(t, playFabId);
                // Each update replaces the stored value, whatever aggregation (such as Max or Sum)
                // PlayFab would apply to that statistic.
                foreach (StatisticUpdate u in updates ?? new List<StatisticUpdate>())
                    me.Statistics[u.StatisticName] = new StatisticValue { StatisticName = u.StatisticName, Value = u.Value, Version = Version(t, u.StatisticName) };
            });
        }

        /// <summary>Highest value first, positions from 0; friendsOf limits it to that player and his Facebook friends.</summary>
        internal static List<PlayerLeaderboardEntry> GetLeaderboard(string name, int start, int max, string friendsOf, bool facebookFriends)
        {
            return Run(false, t =>
            {
                IEnumerable<Account> players = t.Accounts.Values;
                if (friendsOf != null)
                {
                    Account me = Get(t, friendsOf);
                    players = players.Where(a => a == me || facebookFriends && a.FacebookId != null && me.FacebookFriends.Contains(a.FacebookId));
                }
                uint version = Version(t, name);
                return players.Where(a => a.Statistics.TryGetValue(name, out StatisticValue s) && s.Version == version)
                    .OrderByDescending(a => a.Statistics[name].Value)
                    .Select((a, i) => new PlayerLeaderboardEntry { PlayFabId = a.Id, DisplayName = a.DisplayName, StatValue = a.Statistics[name].Value, Position = i })
                    .Skip(start).Take(max).ToList();
            });
        }

        internal static Dictionary<string, string> GetTitleData(List<string> keys)
        {
            return Run(false, t => t.Data.Where(kv => Wanted(keys, kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value));
        }

        // Friends

        internal static List<FacebookPlayFabIdPair> FacebookToPlayFab(List<string> facebookIds)
        {
            return Run(false, t => (facebookIds ?? new List<string>())
                .Select(f => new FacebookPlayFabIdPair { FacebookId = f, PlayFabId = t.Accounts.Values.FirstOrDefault(a => f != null && a.FacebookId == f)?.Id })
                .Where(p => p.PlayFabId != null).ToList());
        }

        /// <summary>With facebook, the accounts linked to the caller's Facebook friends.</summary>
        internal static List<ClientModels.FriendInfo> GetFriends(string playFabId, bool facebook, PlayerProfileViewConstraints show)
        {
            return Run(false, t =>
            {
                Account me = Get(t, playFabId);
                // Without facebook the list is empty here, whereas PlayFab's friends list also
                // holds friends added with AddFriend.
                return t.Accounts.Values.Where(a => facebook && a != me && a.FacebookId != null && me.FacebookFriends.Contains(a.FacebookId))
                    .Select(a => new ClientModels.FriendInfo { FriendPlayFabId = a.Id, TitleDisplayName = a.DisplayName, Profile = Profile(a, show) }).ToList();
            });
        }

        internal static PlayerProfileModel GetProfile(string playFabId, PlayerProfileViewConstraints show)
        {
            return Run(false, t => Profile(Get(t, playFabId), show));
        }

        static PlayerProfileModel Profile(Account a, PlayerProfileViewConstraints show)
        {
            PlayerProfileModel p = new PlayerProfileModel { PlayerId = a.Id };
            if (show.ShowDisplayName) p.DisplayName = a.DisplayName;
            if (show.ShowLastLogin) p.LastLogin = a.LastLogin;
            if (show.ShowLinkedAccounts)
            {
                p.LinkedAccounts = a.DeviceIds.Select(d => new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.AndroidDevice, PlatformUserId = d }).ToList();
                if (a.FacebookId != null) p.LinkedAccounts.Add(new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.Facebook, PlatformUserId = a.FacebookId });
            }
            return p;
        }

        // Lobbies

        /// <summary>
        /// The registerGame cloud function: a parameter whose value is its own name is a tag whose value
        /// is the next parameter's; the mode is FriendGame with an ExpectedFriend tag, else LobbyId.
        /// The registering player is the lobby's first player.
        /// </summary>
        public static string RegisterGame(string playFabId, object parameters)
        {
            JObject p = Params(parameters);
            List<JProperty> props = p.Properties().ToList();
            Dictionary<string, string> tags = new Dictionary<string, string>();
            for (int i = 0; i + 1 < props.Count; i++)
                if (props[i].Value.Type == JTokenType.String && (string)props[i].Value == props[i].Name) tags[props[i].Name] = (string)props[i + 1].Value;
            string mode = tags.ContainsKey("ExpectedFriend") ? "FriendGame" : (string)p["LobbyId"];
            if (string.IsNullOrEmpty(mode)) throw Invalid("registerGame needs a LobbyId or an ExpectedFriend");
            return Run(true, t =>
            {
                Get(t, playFabId);
                Lobby l = new Lobby
                {
                    Id = NewId(t.Lobbies), GameMode = mode, Master = playFabId, Region = ToEnum<Region>(p["Region"]), Tags = tags,
                    IPAddress = (string)p["IPAddress"], Port = (string)p["Port"], State = GameInstanceState.Open,
                    Registered = DateTime.UtcNow, Heartbeat = DateTime.UtcNow
                };
                l.Players.Add(playFabId);
                t.Lobbies[l.Id] = l;
                return l.Id;
            });
        }

        /// <summary>Matchmakes into the lobby and redeems the ticket, as a joining player does.</summary>
        public static bool AddToLobby(string playFabId, string lobbyId)
        {
            string ticket = Matchmake(playFabId, lobbyId);
            return ticket != null && RedeemTicket(playFabId, lobbyId, ticket);
        }

        internal static void SetLobbyState(string lobbyId, GameInstanceState state)
        {
            Change(t => FindLobby(t, lobbyId).State = state);
        }

        public static void DeregisterGame(string lobbyId)
        {
            Change(t => t.Lobbies.Remove(FindLobby(t, lobbyId).Id));
        }

        internal static List<GameInfo> GetCurrentGames(string mode, Region? region)
        {
            return Run(false, t => t.Lobbies.Values.Where(l => l.GameMode == mode && (region == null || l.Region == region)).Select(l => new GameInfo
            {
                LobbyID = l.Id, GameMode = l.GameMode, Region = l.Region, GameServerStateEnum = l.State,
                Tags = new Dictionary<string, string>(l.Tags), PlayerUserIds = new List<string>(l.Players),
                RunTime = (uint)Math.Max(0, (DateTime.UtcNow - l.Registered).TotalSeconds)
            }).ToList());
        }

        /// <summary>A new ticket when the lobby is open with fewer than 2 players, else null.</summary>
        internal static string Matchmake(string playFabId, string lobbyId)
        {
            return Run(true, t =>
            {
                Get(t, playFabId);
                if (lobbyId == null || !t.Lobbies.TryGetValue(lobbyId, out Lobby l) || l.State != GameInstanceState.Open || l.Players.Count >= 2) return null;
                string ticket = Guid.NewGuid().ToString("N");
                t.Tickets[ticket] = lobbyId;
                return ticket;
            });
        }

        internal static bool RedeemTicket(string playFabId, string lobbyId, string ticket)
        {
            return Run(true, t =>
            {
                if (ticket == null || !t.Tickets.TryGetValue(ticket, out string of) || of != lobbyId || !t.Lobbies.TryGetValue(lobbyId, out Lobby l)) return false;
                t.Tickets.Remove(ticket);
                if (!l.Players.Contains(playFabId)) l.Players.Add(playFabId);
                return true;
            });
        }

        /// <summary>The title's cloud script functions; a failure is thrown with its script error name.</summary>
        internal static object CloudScript(string caller, string function, object parameter)
        {
            JObject p = Params(parameter);
            switch (function)
            {
                case "registerGame":
                    return new JsonObject { { "Message", new JsonObject { { "LobbyId", RegisterGame(caller, parameter) } } } };
                case "redeemMatchmakerTicket":
                    return new JsonObject { { "TicketIsValid", RedeemTicket(caller, (string)p["lobbyId"], (string)p["ticket"]) } };
                case "deregisterGame":
                    DeregisterGame((string)p["lobbyId"]);
                    return null;
                case "setGameServerInstanceState":
                    SetLobbyState((string)p["lobbyId"], ToEnum<GameInstanceState>(p["lobbyState"]) ?? throw Invalid("lobbyState is missing"));
                    return null;
                case "refreshGameServerInstanceHeartbeat":
                    Change(t => FindLobby(t, (string)p["lobbyId"]).Heartbeat = DateTime.UtcNow);
                    return null;
                case "deleteUser":
                    DeleteAccount((string)p["playfabId"]);
                    return null;
                default:
                    throw Invalid("No function named " + function + " was found to execute", "CloudScriptNotFound");
            }
        }

        // State

        static T Run<T>(bool change, Func<Title, T> request)
        {
            string key = PlayFabSettings.TitleId;
            if (string.IsNullOrEmpty(key)) throw Invalid("The title id is not set (PlayFabSettings.TitleId)");
            lock (gate)
            {
                string file = System.IO.Path.GetFullPath(Path);
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                using (Lock(file + ".lock"))
                {
                    titles = (File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, Title>>(File.ReadAllText(file), settings) : null)
                        ?? new Dictionary<string, Title>();
                    if (!titles.TryGetValue(key, out Title title)) titles[key] = title = new Title();
                    // A game whose last heartbeat (or registration) is older than two of the game's 45 s beats is gone.
                    foreach (Lobby gone in title.Lobbies.Values.Where(l => DateTime.UtcNow - l.Heartbeat > LobbyTimeout).ToList()) title.Lobbies.Remove(gone.Id);
                    T result = request(title);
                    if (change)
                    {
                        File.WriteAllText(file + ".tmp", JsonConvert.SerializeObject(titles, settings));
                        File.Move(file + ".tmp", file, true);
                    }
                    return result;
                }
            }
        }

        static void Change(Action<Title> request) { Run(true, t => { request(t); return 0; }); }

        /// <summary>An exclusive lock file shared by every process, retried for a few seconds.</summary>
        static FileStream Lock(string file)
        {
            for (int i = 0; ; i++)
            {
                try { return new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None); }
                catch (IOException) when (i < 1000) { Thread.Sleep(5); }
            }
        }

        static Account Get(Title t, string playFabId)
        {
            if (playFabId != null && t.Accounts.TryGetValue(playFabId, out Account a)) return a;
            throw new BackendException(PlayFabErrorCode.AccountNotFound, "No account " + playFabId);
        }

        static Lobby FindLobby(Title t, string lobbyId)
        {
            if (lobbyId != null && t.Lobbies.TryGetValue(lobbyId, out Lobby l)) return l;
            throw Invalid("No game " + lobbyId);
        }

        static FacebookUser Resolve(string token)
        {
            return FacebookUsers.Resolve(token) ?? throw new BackendException(PlayFabErrorCode.InvalidFacebookToken, "The Facebook access token is not valid");
        }

        static uint Version(Title t, string name) { return t.StatisticVersions.TryGetValue(name, out uint v) ? v : 0; }
        static bool Wanted(List<string> keys, string key) { return keys == null || keys.Count == 0 || keys.Contains(key); }

        static string NewId<T>(Dictionary<string, T> taken)
        {
            string id;
            do id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(); while (taken.ContainsKey(id));
            return id;
        }

        static JObject Params(object parameters)
        {
            try { return parameters == null ? new JObject() : JObject.FromObject(parameters); }
            catch (ArgumentException e) { throw Invalid(e.Message); }
        }

        static T? ToEnum<T>(JToken v) where T : struct
        {
            if (v == null || v.Type == JTokenType.Null) return null;
            if (v.Type == JTokenType.Integer) return (T)Enum.ToObject(typeof(T), (int)v);
            return Enum.TryParse((string)v, true, out T r) ? r : (T?)null;
        }

        static BackendException Invalid(string message, string script = null)
        {
            return new BackendException(PlayFabErrorCode.InvalidParams, message, script);
        }
    }
}
