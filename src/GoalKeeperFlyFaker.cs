using UnityEngine;

/// <summary>
/// The fake keeper of the opponent's replay: it dives while the replayed ball flies.
/// </summary>
public class GoalKeeperFlyFaker : MonoBehaviour
{
    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void StartGKAnim()
    {
        animator.SetBool("Fly", true);
    }

    public void StopGKAnim()
    {
        animator.SetBool("Fly", false);
    }
}
