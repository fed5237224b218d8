using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The first scene's starter: reads the local save, logs the device in and loads the home screen.
/// It stays across scenes so other screens can find it by name.
/// </summary>
public class GameInitializer : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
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
}
