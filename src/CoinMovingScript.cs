/*
 * Moves this object toward Target, or toward StartObject when Reversed. Within 10% of the start
 * distance it plays the coin sound and jumps back to its start, so it loops. If cantReset is set
 * it disables itself at that point instead. It also disables itself 1.5 s after being enabled.
 */
using UnityEngine;

public class CoinMovingScript : MonoBehaviour {

    public Transform StartObject;
    public Transform Target;
    public float speed;
    float startDist;

    public bool cantReset;

    Vector3 startPos;

    public bool Reversed;

    float timeActive;
    float maxTimeActive = 1.5f;
    public SFX sfx;

    void OnEnable()
    {
        // Distance measured once on enable. For example, a distance of 10 means a reset happens
        // within 1 unit.
        startDist = Vector3.Distance(StartObject.position, Target.position);

        timeActive = Time.time;

        if (!Reversed)
        {
            startPos = StartObject.position;
        }
        else
        {
            startPos = Target.position;
        }
    }

    void OnDisable()
    {
        if (!Reversed)
        {
            startPos = StartObject.position;
        }
        else
        {
            startPos = Target.position;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Deactivation happens 1.5 s after OnEnable, but the rest of this frame's Update still
        // runs.
        if(Time.time - timeActive >= maxTimeActive)
        {
            gameObject.SetActive(false);
        }
        if (!Reversed)
        {
            // speed is a distance per frame, not scaled by deltaTime, so travel time depends on
            // the frame rate.
            transform.position = Vector3.MoveTowards(transform.position, Target.position, speed);
            if (Vector3.Distance(transform.position, Target.position) < startDist * 0.1f)
            {
                sfx.PlaySound((int)SFX.SFXHOMESOUND.COINS);
                transform.position = startPos;

                if (cantReset)
                {
                    gameObject.SetActive(false);
                }
            }
        }
        else
        {
            transform.position = Vector3.MoveTowards(transform.position, StartObject.position, speed);
            if(Vector3.Distance(transform.position, StartObject.position) < startDist * 0.1f)
            {
                transform.position = startPos;
                sfx.PlaySound((int)SFX.SFXHOMESOUND.COINS);

                if (cantReset)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
