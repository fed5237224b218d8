using System;
using System.IO;
using System.Reflection;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine afresh, with an empty save, and builds scenes as the example does.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Engine.Reset();
        string dir = Path.Combine(Path.GetTempPath(), "football-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = dir;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Backend.Path = Path.Combine(dir, "backend.json");
        PhotonServer.Path = Path.Combine(dir, "photon.json");
        PlayFabClientAPI.ForgetAllCredentials();
        PlayFabSettings.TitleId = Scenes.TitleId;
        FB.LogOut();
        FB.User = "";
        ResetStatics();
        PlayerPrefs.Reload();
        Scenes.RegisterAll();
    }

    /// <summary>The game's static state as a new process has it.</summary>
    static void ResetStatics()
    {
        foreach (Type type in typeof(PlayFabHandler).Assembly.GetTypes())
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsLiteral && !type.ContainsGenericParameters)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>Starts the game as the example does: the first scene, then Home.</summary>
    protected static void StartGame()
    {
        Load(Scenes.First);
        Engine.Run(0.1f);
    }

    protected static T Find<T>(string name) { return SceneFile.Named(name).GetComponent<T>(); }

    public virtual void Dispose() { Engine.Reset(); }
}
