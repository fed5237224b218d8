// Stand-in for the Facebook Unity SDK: init, login, logout and the "me" Graph query. The user who
// signs in is a setting (FB.User); each login issues a new token, resolved through FacebookUsers.
// Callbacks come on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Unlike the SDK, nothing here opens a dialog or contacts Facebook. Init ignores onHideUnity,
    /// login ignores the permissions asked for and ends only cancelled or signed in, never with an
    /// Error, and AccessToken carries just the token string and user id, without the SDK's expiry
    /// or permissions.
    /// </summary>
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; internal set; }
        public string UserId { get; internal set; }
    }

    /// <summary>A Facebook user as the setting gives it: id, name and the ids of friends.</summary>
    public class FacebookUser
    {
        public string Id, Name;
        public List<string> Friends = new List<string>();
    }

    /// <summary>The tokens issued so far (Facebook's side), for the PlayFab backend stand-in.</summary>
    public static class FacebookUsers
    {
        static readonly Dictionary<string, FacebookUser> tokens = new Dictionary<string, FacebookUser>();

        /// <summary>The user a token was issued to, or null for an unknown token.</summary>
        public static FacebookUser Resolve(string token)
        {
            lock (tokens) return token != null && tokens.TryGetValue(token, out FacebookUser u) ? u : null;
        }

        internal static string Issue(FacebookUser user)
        {
            string token = "EAA" + Guid.NewGuid().ToString("N");
            lock (tokens) tokens[token] = user;
            return token;
        }
    }

    public static class FB
    {
        /// <summary>Setting FACEBOOK_USER, "id:Name:friendId,friendId"; empty means the player cancels the login.</summary>
        public static string User = Environment.GetEnvironmentVariable("FACEBOOK_USER") ?? "";

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            Engine.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (!IsInitialized) throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
            string[] parts = (User ?? "").Split(':');
            Engine.Post(() =>
            {
                Result r = new Result();
                r.Cancelled = parts[0].Length == 0;
                r.ResultDictionary = new Dictionary<string, object> { { "cancelled", r.Cancelled } };
                if (!r.Cancelled)
                {
                    FacebookUser user = new FacebookUser { Id = parts[0], Name = parts.Length > 1 ? parts[1] : parts[0] };
                    if (parts.Length > 2) user.Friends.AddRange(parts[2].Split(',').Where(f => f.Length > 0));
                    r.AccessToken = AccessToken.CurrentAccessToken = new AccessToken { TokenString = FacebookUsers.Issue(user), UserId = user.Id };
                    r.ResultDictionary["access_token"] = r.AccessToken.TokenString;
                    r.ResultDictionary["user_id"] = user.Id;
                }
                r.RawResult = JsonConvert.SerializeObject(r.ResultDictionary);
                callback?.Invoke(r);
            });
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        /// <summary>Answers "me" queries (fields id and name) for the logged-in user.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            FacebookUser user = token == null ? null : FacebookUsers.Resolve(token.TokenString);
            string[] q = (query ?? "").TrimStart('/').Split('?');
            Result r = new Result();
            // The Graph API answers many paths; this stub answers only GET me with id and name,
            // ignores formData, and returns an Error for everything else.
            if (user == null) r.Error = "An active access token must be used to query information about the current user.";
            else if (method != HttpMethod.GET || q[0] != "me") r.Error = "Unsupported request: " + query;
            else
            {
                string fields = q.Length > 1 ? q[1].Split('&').FirstOrDefault(p => p.StartsWith("fields="))?.Substring(7) : null;
                r.ResultDictionary = new Dictionary<string, object>();
                foreach (string f in (fields ?? "id,name").Split(','))
                    if (f == "id" || f == "name") r.ResultDictionary[f] = f == "id" ? user.Id : user.Name;
                r.RawResult = JsonConvert.SerializeObject(r.ResultDictionary);
            }
            Engine.Post(() => callback?.Invoke(r));
        }
    }
}
