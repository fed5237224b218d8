using System;
using System.IO;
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
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "football-tests", Guid.NewGuid().ToString("N"));
        PlayerPrefs.Reload();
        Scenes.RegisterAll();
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
