using UnityEngine;

/// <summary>
/// Persistent holder of the local user and the selected online mode.
/// </summary>
public class MultiplayerParams : MonoBehaviour
{
    public static MultiplayerParams Instance;

    public UserData localUser = new UserData();
    /// <summary>
    /// The selected online mode: 0 to 2 play to two goals, higher modes to three.
    /// </summary>
    public int onlineMode;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public int GetCoins()
    {
        return localUser.coin;
    }

    public void ModifyUserCoins(int amount)
    {
        localUser.coin += amount;
    }

    public void SetUser(UserData user)
    {
        localUser = user;
    }

    public int GetOnlineMode()
    {
        return onlineMode;
    }

    public int GetSelectedMode()
    {
        return onlineMode;
    }
}
