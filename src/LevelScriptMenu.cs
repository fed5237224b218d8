using UnityEngine;

/// <summary>
/// The campaign menu's state shared with the home menu.
/// </summary>
public class LevelScriptMenu : MonoBehaviour
{
    public static int levelsDone;
    public static bool Called;
    public static bool animating;
    public static int LastLevelPassed;
}
