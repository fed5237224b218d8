using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using static SceneFile;

/// <summary>
/// The game's scenes as their scene files build them. Each part of the game adds its objects in
/// its own file, through the partial methods below.
/// </summary>
public static partial class Scenes
{
    public static string First = "Initializer";

    public static void RegisterAll()
    {
        SceneManager.Register("Initializer", Initializer);
        SceneManager.Register("Home", Home);
        SceneManager.Register("MultiPlayerScene", () => MultiPlayerScene());
    }

    /// <summary>The first scene: the objects kept across scenes and the starter.</summary>
    static void Initializer()
    {
        GameObject persistent = Make("MultiplayerParams");
        Add<MultiplayerParams>(persistent);
        Add<DataBaseManager>(persistent);
        InitializerBackend();
        InitializerScreens();
        GameObject initializer = Make("Initializer");
        Add<GameInitializer>(initializer, "accountConflictComparer", AccountConflict(initializer));
    }

    static partial void InitializerBackend();
    static partial void InitializerScreens();
    static partial void MultiPlayerScene();
    static partial void HomeBackend(GameObject canvas);
    static partial void HomeScreens(GameObject canvas);

    static void Home()
    {
        Add<EventSystem>(Make("EventSystem"));
        GameObject canvas = Make("Canvas");
        Add<Canvas>(canvas);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
        HomeHelpers(canvas);
        HomeCore(canvas);
        HomeBackend(canvas);
        HomeScreens(canvas);
    }
}
