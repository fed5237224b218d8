/*
 * Tests the online match scene, which the constructor loads fresh for every test. Each test drives
 * the scene with Program.Do commands and advances time with Engine.Run, then checks scene objects
 * or the shots sent to the opponent. Sent reads the room's message log back from
 * PhotonServer.Path, so a shot counts only once it has been written there. Many tests rely on
 * giving the command first and then running the clock, because recording, sending and replay all
 * unfold over simulated time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>The online match's billboard, shot recording, replay, posts and camera reference.</summary>
public class MatchTests : GameTest
{
    public MatchTests()
    {
        Load("MultiPlayerScene");
    }

    /// <summary>What the opponent got through the room, oldest first: path, time, keeper save, move.</summary>
    static List<object[]> Sent()
    {
        // Keeps only ReceiveShot messages addressed to Scenes.Opponent, in log order. Each
        // argument is a pair: a type name resolved with Type.GetType and the JSON text
        // deserialized into that type. A path therefore comes back as a Vector3[], and shot[3]
        // compares equal to an int.
        return JObject.Parse(File.ReadAllText(PhotonServer.Path))["messages"]
            .Where(m => (string)m["method"] == "ReceiveShot" && (string)m["to"] == Scenes.Opponent)
            .Select(m => m["args"].Select(a => JsonConvert.DeserializeObject((string)a[1], Type.GetType((string)a[0]))).ToArray())
            .ToList();
    }

    [Fact]
    public void BillboardOffsetRampsXThenYAndStepsUp()
    {
        // The samples show x climbing at 0.125 per second (0.0625 at 0.5s) and holding at 0.125
        // afterwards, while y starts at 0 and reaches 0.0625 and then 0.125 one second apart. The
        // looser tolerance at the last sample allows for x settling at its limit.
        Material mat = Find<MeshRenderer>("Billboard").material;
        Engine.Run(0.5f);
        Assert.Equal(0.0625f, mat.mainTextureOffset.x, 0.005f);
        Assert.Equal(0f, mat.mainTextureOffset.y);
        Engine.Run(1f);
        Assert.Equal(0.125f, mat.mainTextureOffset.x, 0.005f);
        Assert.Equal(0.0625f, mat.mainTextureOffset.y, 0.005f);
        Engine.Run(1f);
        Assert.Equal(0.125f, mat.mainTextureOffset.x, 0.02f);
        Assert.Equal(0.125f, mat.mainTextureOffset.y, 0.005f);
    }

    [Fact]
    public void ShotIsSampledEveryStepAndSentToTheOpponent()
    {
        // Nothing is sent at 0.5s, while the ball is still in flight. By 1.5s exactly one shot
        // exists, holding five sampled points from the spot at (0, 0.11, 0) to the target at z 20.
        // A middle point above 1.4 shows an arc. It also carries a flight time near one second, no
        // save and a move of 100 for a corner.
        Program.Do("shoot CornerLeft goal");
        Engine.Run(0.5f);
        Assert.Empty(Sent());
        Engine.Run(1f);
        object[] shot = Assert.Single(Sent());
        Vector3[] path = (Vector3[])shot[0];
        Assert.Equal(5, path.Length);
        Assert.Equal(new Vector3(0, 0.11f, 0), path[0]);
        Assert.Equal(new Vector3(-3.2f, 2.1f, 20f), path[4]);
        Assert.True(path[2].y > 1.4f);
        Assert.Equal(1f, (float)shot[1], 0.05f);
        Assert.False((bool)shot[2]);
        Assert.Equal(100, shot[3]);
        // The turn timer is hidden once the shot has gone.
        Assert.False(SceneFile.Named("TurnTimer").activeSelf);
    }

    [Fact]
    public void OpponentShotReplaysOnTheReplayBallThenEnds()
    {
        Program.Do("opponent Left");
        Engine.Run(0.4f);
        Transform replay = Find<Transform>("ReplayBall");
        Assert.Equal(1, Find<Wall>("Wall").jumps);
        Assert.Equal(1, GoalDetermine.share.oppChecks);
        Assert.True(Find<Animator>("GoalKeeperFaker").GetBool("Fly"));
        Assert.False(Find<MeshRenderer>("Ball").enabled);
        Assert.NotNull(Find<AudioSource>("ReplayBall").lastPlayed);
        Assert.InRange(replay.position.z, 1f, 19f);

        // By 1.8s the replay ball rests exactly on the last path point and is handed to physics,
        // with gravity on and a speed of 1.5.
        Engine.Run(1.4f);
        Assert.Equal(new Vector3(-2.4f, 1f, 20f), replay.position);
        Rigidbody rb = Find<Rigidbody>("ReplayBall");
        Assert.True(rb.useGravity && !rb.isKinematic);
        Assert.Equal(1.5f, rb.velocity.magnitude, 0.001f);

        // By 3.3s the replay ball is parked at y -200 and frozen, and the real ball, the keeper
        // pose and the turn timer are all restored.
        Engine.Run(1.5f);
        Assert.Equal(-200f, replay.position.y);
        Assert.True(rb.isKinematic);
        Assert.True(Find<MeshRenderer>("Ball").enabled);
        Assert.False(Find<Animator>("GoalKeeperFaker").GetBool("Fly"));
        Assert.True(SceneFile.Named("TurnTimer").activeSelf);
    }

    [Fact]
    public void SavedShotEndsInTheKeepersHand()
    {
        Program.Do("opponent CornerRight save");
        Engine.Run(2f);
        // A saved replay leaves the ball frozen at the keeper's hand bone, not at the path end.
        Assert.Equal(SceneFile.Named("HandBone").transform.position, Find<Transform>("ReplayBall").position);
        Assert.True(Find<Rigidbody>("ReplayBall").isKinematic);
    }

    [Fact]
    public void BallOnThePostIsNoGoalHitsThePoleAndSounds()
    {
        Program.Do("shoot CornerRight goal");
        Engine.Run(0.5f);
        // The touch flag is set to 1 by hand so that the post hit can be seen clearing it back to
        // 0.
        GoalKeeper.share._isTouchedTheBall = 1;
        Program.Do("post RightCrossBar");
        Assert.Equal(Area.RightCrossBar, GoalDetermine.share.lastPole);
        Assert.Equal(new Vector3(1.8f, 2.44f, 20f), GoalDetermine.share.lastPolePoint);
        Assert.Equal(SOUND_NAME.Ball_Hit_Bar, SoundManager.share.lastSound);
        Assert.Equal(0, GoalKeeper.share._isTouchedTheBall);
        Engine.Run(1f);
        // A corner shot would carry a move of 100, but the bar hit makes the sent move 0.
        Assert.Equal(0, Assert.Single(Sent())[3]);
    }

    [Fact]
    public void ReferenceReturnsToTheCameraOffsetAtBallHeight()
    {
        Transform reference = Find<Transform>("CameraRef");
        // Expected result: x comes from the camera's 2 and z is -4, two ahead of the camera's -6.
        // y is 0.11, the spot height seen in shot paths, rather than the camera's 3 or the ball's
        // 0.8. The old position and rotation of the reference have no effect.
        Find<Transform>("Main Camera").position = new Vector3(2f, 3f, -6f);
        Find<Transform>("Ball").position = new Vector3(1f, 0.8f, 15f);
        reference.position = new Vector3(9f, 9f, 9f);
        reference.rotation = Quaternion.Euler(0f, 90f, 0f);
        Program.Do("reset");
        Assert.Equal(new Vector3(2f, 0.11f, -4f), reference.position);
    }

    [Fact]
    public void MoveIsHundredForCornersFiftyForSidesTwentyFiveForTheMiddleElseZero()
    {
        Scenes.MatchRoom();
        FollowPath follow = Find<FollowPath>("ReplayBall");
        Dictionary<Area, int> moves = new Dictionary<Area, int>
        {
            { Area.CornerLeft, 100 }, { Area.CornerRight, 100 }, { Area.Left, 50 }, { Area.LeftPiece, 50 }, { Area.Right, 50 },
            { Area.Normal, 25 }, { Area.LeftPost, 0 }, { Area.RightCrossBar, 0 }, { Area.None, 0 },
        };
        // Each start and stop pair sends one shot. The assertion compares sequences, so moves must
        // be sent in the order the dictionary enumerates its areas.
        foreach (KeyValuePair<Area, int> move in moves)
        {
            follow.StartRecording();
            follow.StopRecording(true, move.Key);
        }
        Assert.Equal(moves.Values, Sent().Select(s => (int)s[3]));
    }

    [Fact]
    public void KeeperSaveEndsTheTurnWithSaveAndNoMove()
    {
        Program.Do("shoot CornerRight goal");
        Engine.Run(0.5f);
        // A save mid-flight turns the shot into save true with move 0, and its final path point is
        // the keeper's hand.
        Program.Do("save");
        Engine.Run(1f);
        object[] shot = Assert.Single(Sent());
        Assert.True((bool)shot[2]);
        Assert.Equal(0, shot[3]);
        Assert.Equal(SceneFile.Named("HandBone").transform.position, ((Vector3[])shot[0]).Last());
    }

    [Fact]
    public void ReplayGivesEachSegmentTheDurationOverThePointCount()
    {
        FollowPath follow = Find<FollowPath>("ReplayBall");
        // Setup order matters: points, then duration, then CalculatePath, ShowBall and StartPath.
        // With x from 0 to 3 and 0.8s, the test expects segment ends at 0.2s steps. At 0.1s the
        // ball is at x 0.5 and at 0.3s at 1.5. By 0.7s it stops exactly at 3 and leaves with
        // velocity 1.5 along x.
        for (int i = 0; i < 4; i++) follow.ReceivePathPoint(new Vector3(i, 1f, 10f));
        follow.SetShootTime(0.8f);
        follow.CalculatePath();
        follow.ShowBall();
        follow.StartPath();
        Transform ball = follow.transform;
        Engine.Run(0.1f);
        Assert.Equal(0.5f, ball.position.x, 0.11f);
        Engine.Run(0.2f);
        Assert.Equal(1.5f, ball.position.x, 0.11f);
        Engine.Run(0.4f);
        Assert.Equal(3f, ball.position.x);
        Assert.Equal(new Vector3(1.5f, 0, 0), Find<Rigidbody>("ReplayBall").velocity);
    }
}
