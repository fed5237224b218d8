using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The online match's turns. The local shot, as FollowPath recorded it, goes to the opponent
/// through the room; the opponent's shot that arrives is replayed on the replay ball.
/// </summary>
public class MultiplayerLevelManager : Photon.PunBehaviour
{
    [SerializeField] private Transform shootPoint = null;
    [SerializeField] private FollowPath replayBall = null;
    [SerializeField] private GameObject turnTimer = null;
    private bool offPost;

    /// <summary>
    /// Where the ball is shot from in this turn.
    /// </summary>
    public Vector3 GetCurrentShootPosition()
    {
        return shootPoint.position;
    }

    /// <summary>
    /// The shot is taken: the turn's clock stops and leaves the screen.
    /// </summary>
    public void FinishTurnTimer()
    {
        turnTimer.SetActive(false);
    }

    /// <summary>
    /// Player 0 (this one) or 1 (the opponent) has shot.
    /// </summary>
    public void ShootEvent(int player)
    {
        Debug.Log(player == 0 ? "Your shot is over" : "The opponent's shot is over");
    }

    /// <summary>
    /// The local shot has stopped: its path, time, keeper save and move go to the opponent. A shot
    /// off the woodwork moves nothing.
    /// </summary>
    public void TurnEndedBallStopped(bool gkSave, float time, int move)
    {
        List<Vector3> path;
        replayBall.RetrieveLocalPath(out path);
        if (offPost)
        {
            move = 0;
        }
        Debug.Log("Turn ended" + (offPost ? " off the post" : "") + ": sent " + path.Count + " points, "
                  + time.ToString("0.00") + " s, keeper save " + gkSave + ", move " + move);
        offPost = false;
        photonView.RPC("ReceiveShot", PhotonTargets.Others, path.ToArray(), time, gkSave, move);
    }

    /// <summary>
    /// The opponent's replayed shot is over: the replay ball goes and this player's turn starts.
    /// </summary>
    public void OpponentShootEnded()
    {
        replayBall.HideBall();
        ShootEvent(1);
        turnTimer.SetActive(true);
    }

    /// <summary>
    /// The ball hit the woodwork: this shot is no goal.
    /// </summary>
    public void BallNotInGoal()
    {
        offPost = true;
        Debug.Log("Off the post: no goal");
    }

    /// <summary>
    /// The opponent's shot, as its FollowPath recorded it, replays on the replay ball.
    /// </summary>
    [PunRPC]
    private void ReceiveShot(Vector3[] path, float time, bool gkSave, int move)
    {
        Debug.Log("The opponent shoots: " + path.Length + " points, " + time.ToString("0.00") + " s, keeper save "
                  + gkSave + ", move " + move);
        foreach (Vector3 point in path)
        {
            replayBall.ReceivePathPoint(point);
        }
        replayBall.SetShootTime(time);
        replayBall.SetGKSave(gkSave);
        replayBall.CalculatePath();
        replayBall.ShowBall();
        replayBall.StartPath();
    }
}
