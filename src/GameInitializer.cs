using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The first scene's starter: reads the local save, logs the device in and loads the home screen.
/// It stays across scenes so other screens can find it by name. A Facebook link that meets an
/// account holding progress opens the account comparer, which loads Home again when it is done.
/// </summary>
public class GameInitializer : MonoBehaviour
{
    [SerializeField]
    AccountConflictComparer accountConflictComparer;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        PlayFabHandler.onFacebookAccountLinked += OnFacebookAccountLinked;
    }

    void Start()
    {
        DataSaveManager.LoadData();
        PlayFabHandler.Instance.PlayFabLogin();
        StartCoroutine(LoadHome());
    }

    public IEnumerator LoadHome()
    {
        yield return null;
        SceneManager.LoadScene("Home");
    }

    void OnFacebookAccountLinked(bool linked)
    {
        if (!linked)
        {
            accountConflictComparer.Activate(() => StartCoroutine(LoadHome()));
        }
    }
}
