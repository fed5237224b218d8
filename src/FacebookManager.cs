using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook sign-in for the Facebook button. onFacebookLogin reports true once the user and their
/// name are known, and false on a cancelled login or a logout.
/// </summary>
public class FacebookManager : MonoBehaviour
{
    public static FacebookManager Instance;
    public static Action<bool> onFacebookLogin;

    string userName;

    void Awake()
    {
        // The first manager survives scene loads and initialises the SDK once. Copies from later
        // loads destroy themselves.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            FB.Init();
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void Login()
    {
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "user_friends" }, OnLogin);
    }

    public void Logout()
    {
        FB.LogOut();
        userName = null;
        Raise(false);
    }

    void OnLogin(ILoginResult result)
    {
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
            Raise(false);
            return;
        }
        FB.API("me?fields=name", HttpMethod.GET, OnName);
    }

    /// <summary>
    /// A failed name query still reports true: the login stands and userName keeps its previous
    /// value.
    /// </summary>
    void OnName(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error))
        {
            userName = (string)result.ResultDictionary["name"];
        }
        Raise(true);
    }

    void Raise(bool logged)
    {
        if (onFacebookLogin != null)
            onFacebookLogin.Invoke(logged);
    }

    /// <summary>
    /// Call this and GetCurrentAccessToken only while logged in; with no current token they throw.
    /// </summary>
    public string GetFBId()
    {
        return AccessToken.CurrentAccessToken.UserId;
    }

    public string GetCurrentAccessToken()
    {
        return AccessToken.CurrentAccessToken.TokenString;
    }

    public string GetFBName()
    {
        return userName;
    }

    public bool IsUserLogged()
    {
        return FB.IsLoggedIn;
    }
}
