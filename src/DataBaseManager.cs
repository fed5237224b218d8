using UnityEngine;

/// <summary>
/// The logged-out store of the user: without a PlayFab session the user is kept in the local save.
/// </summary>
public class DataBaseManager : MonoBehaviour
{
    public static DataBaseManager Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// A null user means the local user.
    /// </summary>
    public void UpdateUserData(UserData user)
    {
        if (user != null)
        {
            MultiplayerParams.Instance.SetUser(user);
        }
        DataSaveManager.SaveData();
    }
}
