/*
 * When a ball hits this pole, reports the pole's area and first contact point to the goal logic,
 * plays a bar-hit sound, and clears the keeper's touch marker.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Pole : MonoBehaviour {

    public Area _myPole;
    private bool _isMultiPlayer = false;

    [SerializeField]
    MultiplayerLevelManager mp;
    
    void Start()
    {
        // Multiplayer mode is decided once at start, by exact scene name.
        if(SceneManager.GetActiveScene().name == "MultiPlayerScene")
        {
            _isMultiPlayer = true;
        }
    }

    void OnCollisionEnter(Collision other){
        if (other.gameObject.tag.Equals ("Ball")) {
            if(_isMultiPlayer)
            {
                // Reached only in multiplayer, so mp needs to be assigned there.
                mp.BallNotInGoal();
            }

            GoalDetermine.share.hitPole(_myPole, other.contacts[0].point);

            if(SoundManager.share != null)
            {
                SoundManager.share.playSoundSFX(SOUND_NAME.Ball_Hit_Bar); 
            }

            GoalKeeper.share._isTouchedTheBall = 0;
        }
    }
}
