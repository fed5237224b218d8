// Stand-in for the outside shooting kit that the game hooks into (shooter, goal detection, keeper,
// wall, camera, sounds). Its shooting code is not rebuilt: its events are delegate fields that the
// host raises where the kit would, and its methods record and print what they are told.
using System;
using UnityEngine;

/// <summary>Where a shot ended: parts of the goal mouth, the posts and crossbars, or none.</summary>
public enum Area { None, Normal, Left, LeftPiece, Right, CornerLeft, CornerRight, LeftPost, RightPost, LeftCrossBar, RightCrossBar }

public enum SOUND_NAME { Ball_Hit_Bar }

public class Shoot : MonoBehaviour
{
    /// <summary>The player kicks the ball.</summary>
    public static Action EventShoot;
}

public class GoalDetermine : MonoBehaviour
{
    public delegate void FinishShootHandler(bool isGoal, Area area);
    /// <summary>The shot is over: in the goal or not, and where.</summary>
    public static FinishShootHandler EventFinishShoot;
    public static GoalDetermine share;
    public Area lastPole = Area.None;
    public Vector3 lastPolePoint;
    public int oppChecks;

    void Awake() { share = this; }

    public void hitPole(Area area, Vector3 point)
    {
        lastPole = area;
        lastPolePoint = point;
        Debug.Log("Shot kit: the ball hit " + area + " at " + point);
    }

    /// <summary>Watches the opponent's replayed ball for a goal.</summary>
    public void CheckOppGoal()
    {
        oppChecks++;
        Debug.Log("Shot kit: watching the opponent's ball");
    }
}

public class GoalKeeper : MonoBehaviour
{
    /// <summary>The keeper stops the ball.</summary>
    public static Action EventBallHitGK;
    public static GoalKeeper share;
    public int _isTouchedTheBall;

    void Awake() { share = this; }
}

public class Wall : MonoBehaviour
{
    public static Wall share;
    public int jumps;

    void Awake() { share = this; }

    public void JumpNow()
    {
        jumps++;
        Debug.Log("Shot kit: the wall jumps");
    }
}

public class CameraManager : MonoBehaviour
{
    /// <summary>Camera and ball go back to the shot spot.</summary>
    public static Action EventReset;
}

public class SoundManager : MonoBehaviour
{
    public static SoundManager share;
    public SOUND_NAME lastSound;
    public int played;

    void Awake() { share = this; }

    public void playSoundSFX(SOUND_NAME sound)
    {
        lastSound = sound;
        played++;
        Debug.Log("Shot kit: sound " + sound);
    }
}
