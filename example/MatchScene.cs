/*
 * Builds the online match scene and the host actions that drive it. MultiPlayerScene places the
 * shot spot, tagged ball and camera, keeper, wall, replay ball and four posts, then registers
 * "shoot", "save", "post", "reset" and "opponent". A local shot plays through KitShot, which moves
 * the ball along Arc and raises the shoot, keeper and finish events. An opponent's shot is sent as
 * an RPC through the room that MatchRoom makes sure exists. areaPoints is the target table both
 * paths share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static SceneFile;

public static partial class Scenes
{
    /// <summary>
    /// Used both for the manager's PhotonView and as the target of the opponent's RPC, so the two
    /// stay equal.
    /// </summary>
    public const int MatchViewID = 1;
    public const string Opponent = "opponent";
    /// <summary>
    /// Set after the first MatchRoom call, so the exit handler is added at most once.
    /// </summary>
    static bool opponentLeavesAtExit;

    /// <summary>Where a shot at each area meets the goal line (a 7.32 x 2.44 goal 20 m from the spot).</summary>
    static readonly Dictionary<Area, Vector3> areaPoints = new Dictionary<Area, Vector3>
    {
        { Area.None, new Vector3(0, 4f, 22f) }, { Area.Normal, new Vector3(0, 1f, 20f) },
        { Area.Left, new Vector3(-2.4f, 1f, 20f) }, { Area.LeftPiece, new Vector3(-2.4f, 0.3f, 20f) },
        { Area.Right, new Vector3(2.4f, 1f, 20f) }, { Area.CornerLeft, new Vector3(-3.2f, 2.1f, 20f) },
        { Area.CornerRight, new Vector3(3.2f, 2.1f, 20f) }, { Area.LeftPost, new Vector3(-3.66f, 1.2f, 20f) },
        { Area.RightPost, new Vector3(3.66f, 1.2f, 20f) }, { Area.LeftCrossBar, new Vector3(-1.8f, 2.44f, 20f) },
        { Area.RightCrossBar, new Vector3(1.8f, 2.44f, 20f) },
    };

    /// <summary>The online match: the shot spot, ball, camera, shot kit, replay ball, posts and billboard.</summary>
    static partial void MultiPlayerScene()
    {
        GameObject spot = Make("ShotSpot");
        spot.transform.position = new Vector3(0, 0.11f, 0);
        GameObject manager = Make("GameManagerCanvas");
        Add<PhotonView>(manager, "viewID", MatchViewID);
        MultiplayerLevelManager mp = Add<MultiplayerLevelManager>(manager, "shootPoint", spot.transform, "turnTimer", Make("TurnTimer", manager));

        // The "Ball" tag is how KitShot finds this ball.
        GameObject ball = Make("Ball", null, true, "Ball");
        ball.transform.position = spot.transform.position;
        Add<MeshRenderer>(ball);
        GameObject camera = Make("Main Camera", null, true, "MainCamera");
        camera.transform.position = new Vector3(0, 1.8f, -4f);
        Add<Camera>(camera);
        GameObject reference = Make("CameraRef", camera);
        reference.transform.position = new Vector3(0, 1.5f, -2f);
        Add<TransformRefController>(reference);

        GameObject kit = Make("ShotKit");
        Add<Shoot>(kit);
        Add<CameraManager>(kit);
        Add<SoundManager>(kit);
        Add<KitShot>(kit);
        GoalDetermine gd = Add<GoalDetermine>(Make("Goal"));
        GameObject keeper = Make("GoalKeeper");
        keeper.transform.position = new Vector3(0, 0, 19.5f);
        Add<GoalKeeper>(keeper);
        GameObject hand = Make("HandBone", keeper);
        hand.transform.position = new Vector3(0.4f, 1.3f, 19.5f);
        // The wall stands 9.15 m from the spot, the distance a free-kick wall must keep.
        Add<Wall>(Make("Wall")).transform.position = new Vector3(0, 0, 9.15f);
        GameObject faker = Make("GoalKeeperFaker");
        Add<Animator>(faker);

        GameObject replay = Make("ReplayBall");
        Add<AudioSource>(replay);
        Add<Rigidbody>(replay);
        Set(mp, "replayBall", Add<FollowPath>(replay, "ball", ball.transform, "handBone", hand.transform,
            "gkFaker", Add<GoalKeeperFlyFaker>(faker), "trueBallMesh", ball.GetComponent<MeshRenderer>(), "gd", gd,
            "clips", new[] { new AudioClip("Kick0"), new AudioClip("Kick1") }));

        foreach (Area area in new[] { Area.LeftPost, Area.RightPost, Area.LeftCrossBar, Area.RightCrossBar })
            Add<Pole>(Make(area.ToString(), gd.gameObject), "_myPole", area, "mp", mp).transform.position = areaPoints[area];

        Material ads = new Material("Ads");
        GameObject billboard = Make("Billboard");
        Add<MeshRenderer>(billboard, "materials", new[] { ads });
        Add<AnimationPancartas>(billboard, "mat", ads);

        // MatchRoom runs first so a room exists. The rest, such as "left goal", is split into a
        // case-insensitive area name and an optional outcome.
        Program.Actions["shoot"] = rest => { MatchRoom(); kit.GetComponent<KitShot>().Fly(rest.Split(' ')); };
        Program.Actions["save"] = rest => kit.GetComponent<KitShot>().Save(hand.transform.position);
        Program.Actions["post"] = rest =>
        {
            GameObject pole = Named(rest);
            if (pole == null || pole.GetComponent<Pole>() == null) Console.WriteLine("no post " + rest);
            else Engine.Collide(pole, ball, pole.transform.position);
        };
        Program.Actions["reset"] = rest => { ball.transform.position = spot.transform.position; CameraManager.EventReset?.Invoke(); };
        Program.Actions["opponent"] = OpponentShot;
    }

    /// <summary>
    /// The match's room: the one this client is in, or one the host opens for it through the
    /// stand-in with the stand-in opponent in it. Gives the opponent's user id.
    /// </summary>
    public static string MatchRoom()
    {
        // Connects and creates a two-player room only when not already done, so repeated calls
        // reuse the same room.
        if (!PhotonNetwork.connected) PhotonNetwork.ConnectUsingSettings("match");
        if (!PhotonNetwork.inRoom) PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = 2 }, TypedLobby.Default);
        // When another player is in the room, their user id is returned and nothing is joined.
        if (PhotonNetwork.otherPlayers.Length > 0) return PhotonNetwork.otherPlayers[0].UserId;
        string server = PhotonServer.Path;
        // Path is captured now so the exit handler can restore it before marking the opponent
        // offline. The handler is registered only when JoinRoom returns 0 and none was registered
        // before.
        if (PhotonServer.JoinRoom(PhotonNetwork.room.Name, Opponent) == 0 && !opponentLeavesAtExit)
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { PhotonServer.Path = server; PhotonServer.SetOnline(Opponent, false); };
        opponentLeavesAtExit = true;
        return Opponent;
    }

    /// <summary>"opponent AREA [save]": the opponent's shot at AREA, 1.2 s over six points, comes through the room.</summary>
    static void OpponentShot(string rest)
    {
        string[] words = rest.Split(' ');
        // An empty area word, from "opponent" alone, falls back to Normal; an unknown name makes
        // Enum.Parse throw.
        Area area = words[0].Length > 0 ? (Area)Enum.Parse(typeof(Area), words[0], true) : Area.Normal;
        Vector3[] path = new Vector3[6];
        // Six points at k = 0, 0.2, … 1 run from the spot to the area's goal-line point.
        for (int i = 0; i < path.Length; i++) path[i] = KitShot.Arc(SceneFile.Named("ShotSpot").transform.position, areaPoints[area], i / 5f);
        // Corners move 100, Normal 25, areas whose enum values lie from Left to Right 50, and the
        // rest 0. A save sends 0, so "opponent CornerRight" sends 100 and "opponent CornerRight
        // save" sends 0.
        int move = area == Area.CornerLeft || area == Area.CornerRight ? 100 : area == Area.Normal ? 25 : area >= Area.Left && area <= Area.Right ? 50 : 0;
        bool save = words.Length > 1 && words[1] == "save";
        // The room is made sure of before sending, and the shot goes out under the returned player
        // id.
        string from = MatchRoom();
        PhotonServer.SendRpc(PhotonNetwork.room.Name, from, MatchViewID, "ReceiveShot", path, 1.2f, save, save ? 0 : move);
    }

    /// <summary>The kit's shot as the host plays it: the ball flies to the area over game time, then the kit's events.</summary>
    class KitShot : MonoBehaviour
    {
        Transform ball;
        /// <summary>
        /// True only while Flight moves the ball; Save acts only then.
        /// </summary>
        bool flying;

        /// <summary>"AREA [goal|miss]": a one-second shot.</summary>
        public void Fly(string[] words)
        {
            Area area = (Area)Enum.Parse(typeof(Area), words[0], true);
            ball = GameObject.FindGameObjectWithTag("Ball").transform;
            // An earlier flight is stopped so only one moves the ball.
            StopAllCoroutines();
            StartCoroutine(Flight(areaPoints[area], words.Length > 1 && words[1] == "goal", area));
        }

        IEnumerator Flight(Vector3 to, bool isGoal, Area area)
        {
            flying = true;
            Shoot.EventShoot?.Invoke();
            Vector3 from = ball.position;
            // t grows by frame time, so the flight takes about one second of game time whatever
            // the frame rate.
            for (float t = 0; t < 1f; t += Time.deltaTime)
            {
                ball.position = Arc(from, to, t);
                yield return null;
            }
            // The loop stops before t reaches 1, so the ball is snapped onto the target before the
            // finish event.
            ball.position = to;
            flying = false;
            GoalDetermine.EventFinishShoot?.Invoke(isGoal, area);
        }

        /// <summary>The keeper catches the ball in the air.</summary>
        public void Save(Vector3 hand)
        {
            if (!flying) return;
            // Because the coroutine stops here, EventFinishShoot never fires for a saved shot.
            StopAllCoroutines();
            flying = false;
            ball.position = hand;
            GoalKeeper.share._isTouchedTheBall = 1;
            GoalKeeper.EventBallHitGK?.Invoke();
        }

        /// <summary>A point of the ball's flight, rising up to 1.5 m over the straight line.</summary>
        public static Vector3 Arc(Vector3 from, Vector3 to, float k)
        {
            // The rise 6k(1−k) is 0 at both ends and peaks at k = 0.5 with 6 × 0.25 = 1.5 m; at k
            // = 0.2 it is 0.96 m.
            return Vector3.Lerp(from, to, k) + Vector3.up * (6f * k * (1f - k));
        }
    }
}
