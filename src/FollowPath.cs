/*
 * Records the live ball's position at fixed time steps while a shot is in flight, then reports the
 * shot's duration and a move value to the multiplayer manager. It also replays a path received
 * point by point, moving this object through the points, then either carrying it to the
 * goalkeeper's hand bone on a save or letting it drop under physics. Replay needs this order:
 * ReceivePathPoint for each point, CalculatePath, then StartPath. The points list is shared, so it
 * is filled both by recording and by received points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FollowPath : MonoBehaviour
{
    [SerializeField] private Transform ball = null;
    [SerializeField] private Transform handBone = null;
    [SerializeField] private GoalKeeperFlyFaker gkFaker = null;
    [SerializeField] private MeshRenderer trueBallMesh = null;
    [SerializeField] private GoalDetermine gd = null;
    public float animationDuration = 2f;
    public float recordStepTime = 0.3f;
    public AudioClip[] clips;

    private List<Vector3> points;
    private Vector3[] positions;
    private int currentPos;
    private float maxLerpTime;
    private bool _recording, _gksave;
    private float recordTime;
    private float startRecordTime;
    private Rigidbody rb;
    private MultiplayerLevelManager mp;
    private AudioSource audioSource;
    private bool _moving;
    private float startAnimTime;
    /// <summary>
    /// The hand-bone blend runs about 1/7 s, since the factor grows by deltaTime × 7 up to 1.
    /// </summary>
    private float ballToBoneSpeed = 7f;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        _gksave = _moving = false;
        mp = GameObject.Find("GameManagerCanvas").GetComponent<MultiplayerLevelManager>();
        points = new List<Vector3>();
        rb = GetComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
    }

    /// <summary>
    /// Hands out the live list itself, so later Clear or Add calls change what the caller holds.
    /// </summary>
    internal void RetrieveLocalPath(out List<Vector3> path)
    {
        path = points;
    }

    /// <summary>
    /// Paired with OnDisable, so only enabled instances react to shot, finish and keeper-hit
    /// events.
    /// </summary>
    private void OnEnable()
    {
        Shoot.EventShoot += StartRecording;
        GoalDetermine.EventFinishShoot += StopRecording;
        GoalKeeper.EventBallHitGK += StopRecordingGKSave;
    }

    private void OnDisable()
    {
        Shoot.EventShoot -= StartRecording;
        GoalDetermine.EventFinishShoot -= StopRecording;
        GoalKeeper.EventBallHitGK -= StopRecordingGKSave;
    }

    internal void SetShootTime(float time)
    {
        animationDuration = time;
    }

    /// <summary>
    /// Moves this object far below the pitch, turns physics off and shows the real ball mesh again.
    /// </summary>
    internal void HideBall()
    {
        _moving = false;
        _gksave = false;
        transform.position = new Vector3(0f, -200f, 0f);
        rb.isKinematic = true;
        rb.useGravity = false;
        trueBallMesh.enabled = true;
    }

    /// <summary>
    /// Puts this object at the current shot position and hides the real ball mesh.
    /// </summary>
    internal void ShowBall()
    {
        transform.position = mp.GetCurrentShootPosition();
        trueBallMesh.enabled = false;
    }

    internal void SetGKSave(bool gksave)
    {
        _gksave = gksave;
    }

    private void Update()
    {
        // Strictly greater, so with recordStepTime 0.3 a point is added about every 0.3 s and
        // never more than once per frame.
        if(_recording && Time.time - recordTime > recordStepTime)
        {
            recordTime = Time.time;
            points.Add(ball.transform.position);
        }

        // Set after a keeper save, so the ball stays on the hand bone each frame.
        if(_moving)
        {
            transform.position = handBone.position;
        }
    }

    public void StartRecording()
    {
        // Extra shot events during a recording are ignored, so the first point and start time are
        // kept.
        if(!_recording)
        {
            _moving = false;
            positions = null;
            points.Clear();
            points.Add(ball.transform.position);
            recordTime = Time.time;
            startRecordTime = Time.time;
            _recording = true;
        }
    }

    public void StopRecording(bool isGoal, Area area)
    {
        if(_recording)
        {
            // Reuses the start time field to hold the shot's duration in seconds.
            startRecordTime = Time.time - startRecordTime;
            points.Add(ball.transform.position);
            _recording = false;
            mp.FinishTurnTimer();
            mp.ShootEvent(0);
            // Corners give 100, Left, LeftPiece or Right give 50, Normal gives 25, and the posts,
            // crossbar and any other area give 0.
            int move = 0;
            if (area == Area.CornerLeft || area == Area.CornerRight)
            {
                move = 100;
            }
            else if (area == Area.Left || area == Area.LeftPiece || area == Area.Right)
            {
                move = 50;
            }
            else if (area == Area.Normal)
            {
                move = 25;
            }
            else if (area == Area.RightCrossBar || area == Area.RightPost || area == Area.LeftCrossBar || 
                     area == Area.LeftPost)
            {
                move = 0;
            }
            mp.TurnEndedBallStopped(false, startRecordTime, move);
        }
    }

    public void AddPathPoint()
    {
        if(_recording)
        {
            // Resets the step timer, so the next timed sample comes a full recordStepTime after
            // this point.
            recordTime = Time.time;
            points.Add(ball.transform.position);
        }
    }

    public void StopRecordingGKSave()
    {
        if (_recording)
        {
            startRecordTime = Time.time - startRecordTime;
            points.Add(ball.transform.position);
            _recording = false;
            mp.ShootEvent(0);
            mp.FinishTurnTimer();
            mp.TurnEndedBallStopped(true, startRecordTime, 0);
        }
    }

    /// <summary>
    /// Needs at least two positions: the drop branch reads positions[currentPos - 2] after the
    /// loop.
    /// </summary>
    private IEnumerator FollowPathRoutine()
    {
        Wall.share.JumpNow();
        if(rb)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
        gkFaker.StartGKAnim();
        _moving = false;
        currentPos = 1;
        transform.position = positions[currentPos - 1];
        gd.CheckOppGoal();
        // Waits one frame at the first point before the sound and the motion start.
        yield return new WaitForEndOfFrame();

        PlayShotAudio();
        float lerp = 0;
        startAnimTime = Time.time;
        while(currentPos < positions.Length)
        {
            lerp += Time.deltaTime;
            transform.position = Vector3.Lerp(positions[currentPos - 1], positions[currentPos], lerp / maxLerpTime);   
            // Each segment lasts maxLerpTime; the overshoot is dropped when lerp resets to 0, so
            // replay can run a little longer than planned.
            if(lerp/maxLerpTime >= 1)
            {
                transform.position = positions[currentPos];
                lerp = 0;
                currentPos++;
            }
            yield return new WaitForEndOfFrame();
        }

        if(_gksave)
        {
            lerp = 0;
            while (lerp < 1)
            {
                transform.position = Vector3.Lerp(positions[currentPos - 1], handBone.position, lerp);
                lerp += Time.deltaTime * ballToBoneSpeed;
                yield return new WaitForEndOfFrame();
            }
            _moving = true;
        }
        else if(rb)
        {
            rb.isKinematic = false;
            rb.useGravity = true;
            // The drop goes along the last segment's direction at 1.5 units per second.
            rb.velocity = (positions[currentPos - 1] - positions[currentPos - 2]).normalized * 1.5f;
        }

        // After 1.5 s physics is frozen again, whether the ball was caught or dropped.
        yield return new WaitForSeconds(1.5f);
        if (rb)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
            rb.velocity = Vector3.zero;
        }
        if(mp)
        {
            gkFaker.StopGKAnim();
            mp.OpponentShootEnded();
        }
    }

    private void PlayShotAudio()
    {
        // The int overload excludes the upper bound, so any clip may play, but clips must not be
        // empty.
        int clipNum = Random.Range(0, clips.Length);
        audioSource.clip = clips[clipNum];
        audioSource.Play();
    }

    public void CalculatePath()
    {
        // Copies the points in order, then clears them for the next path.
        positions = new Vector3[points.Count];
        for (int i = 0; i < positions.Length; i++)
        {
            positions[i] = points[i];
        }

        // With animationDuration 2 and 5 points, each segment takes 0.4 s, and the 4 segments take
        // 1.6 s.
        maxLerpTime = animationDuration / positions.Length;
        points.Clear();
    }

    public void ReceivePathPoint(Vector3 point)
    {
        points.Add(point);
    }

    public void StartPath()
    {
        StartCoroutine(FollowPathRoutine());
    }

    
}
