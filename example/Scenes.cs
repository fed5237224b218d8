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
    public static string First = "Home";

    public static void RegisterAll()
    {
        SceneManager.Register("Home", Home);
    }

    static void Home()
    {
        Add<EventSystem>(Make("EventSystem"));
        GameObject canvas = Make("Canvas");
        Add<Canvas>(canvas);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
        HomeHelpers(canvas);
    }
}
